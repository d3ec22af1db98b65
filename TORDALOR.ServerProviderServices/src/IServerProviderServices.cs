/*
 * Declares what a server provider offers: login, quick demo login and logout, buy and sell,
 * balance, reports, operator site state, trade action cancellation and its information, and
 * tokens. Each method except QuickDemoLogin takes one argument and returns a matching response
 * type; BaseServerProvider implements each one by forwarding to an abstract hook.
 */
using Model;
using Model.Requests;
using Model.Responses;

namespace TORDALOR.ServerProviderServices
{
    public interface IServerProviderServices
    {
        LoginResponse Login(LoginData login);
        LoginResponse QuickDemoLogin();
        LogoutResponse Logout(UserIdentification user);
        BuyResponse Buy(BuyProperties buyProperties);
        SellResponse Sell(SellProperties sellProperties);
        GetBalanceResponse GetBalance(UserIdentification user);
        GetReportResponse GetReport(ReportProperties reportProperties);
        GetOperatorSiteStateResponse GetOperatorSiteState(GetOperatorSiteStateRequest request);
        CancelTradeActionResponse CancelTradeAction(CancelTradeActionRequest request);

        GetTradeActionCancelationInformationResponse GetTradeActionCancelationInformation(
            GetTradeActionCancelationInformationRequest infoRequest);

        GetTokenResponse GetToken(GetTokenRequest requestObject);
    }
}
