using Model;
using Model.Requests;
using Model.Responses;

namespace SyriNex.BusinessLogic
{
    /// <summary>
    /// The back-end calls the program makes, served by SWSConnector (the program's own server) or
    /// MPConnector (the trading provider itself). Failures come back as the response's
    /// GeneralError, except where a connector does not offer a call.
    /// </summary>
    public interface IServicesConnector
    {
        LoginResponse Login(LoginData login);

        LoginResponse QuickDemoLogin();

        LoginResponse GetOperatorConfigs(LoginData login);

        SendUserReportedIssueResponse SendUserReportedIssue(SendUserReportedIssueRequest request);

        LogoutResponse Logout(UserIdentification user);

        BuyResponse Buy(BuyProperties buyProperties);

        SellResponse Sell(SellProperties sellProperties);

        GetOperatorSiteStateResponse GetOperatorSiteState(GetOperatorSiteStateRequest request);

        SignalSubscriptionResponse GetUserSignalSubscriptions(GetSignalSubscriptionRequest requestData);

        GetTradeActionCancelationInformationResponse GetTradeActionCancelationInformation(GetTradeActionCancelationInformationRequest infoRequest);

        CancelTradeActionResponse CancelTradeAction(CancelTradeActionRequest request);
    }
}
