/*
 * Maps each operation of the server provider contract to a protected abstract hook, so a concrete
 * provider needs to supply only those hooks and its ProviderID. Every public method passes its
 * argument straight to the matching hook and returns the hook's result unchanged. None of them
 * adds checks, logging or state of its own. Callers therefore see whatever a subclass returns or
 * throws, including null.
 */
using Model;
using Model.Requests;
using Model.Responses;
using NLog;


namespace TORDALOR.ServerProviderServices
{
    public abstract class BaseServerProvider : IServerProviderServices
    {
        #region static properties

        /// <summary>
        /// Static, so one logger named ServerProvider is shared by every subclass and instance; the
        /// base class itself never writes to it.
        /// </summary>
        protected static Logger Logger = LogManager.GetLogger("ServerProvider");

        #endregion

        #region properties

        /// <summary>
        /// Each concrete provider states which provider it is; nothing in this base class reads the
        /// value.
        /// </summary>
        public abstract EProviderID ProviderID { get; }

        #endregion

        #region Provider methods

        protected abstract LoginResponse ProviderLogin(LoginData login);
        protected abstract LoginResponse ProviderQuickDemoLogin();
        protected abstract LogoutResponse ProviderLogout(UserIdentification user);
        protected abstract BuyResponse ProviderBuy(BuyProperties buyProperties);
        protected abstract SellResponse ProviderSell(SellProperties sellProperties);
        protected abstract GetBalanceResponse ProviderGetBalance(UserIdentification user);
        protected abstract GetReportResponse ProviderGetReport(ReportProperties reportProperties);
        protected abstract MarketingResponse ProviderGetMarketingInfo(MarketingRequest request);

        protected abstract GetOperatorSiteStateResponse ProviderGetOperatorSiteStateResponse(
            GetOperatorSiteStateRequest request);

        /// <summary>
        /// Unlike the other hooks, this one and the next have no Provider prefix, and this one
        /// shares its name with its return type; CancelTradeAction forwards to it.
        /// </summary>
        protected abstract CancelTradeActionResponse CancelTradeActionResponse(CancelTradeActionRequest request);

        protected abstract GetTradeActionCancelationInformationResponse GetTradeActionCancelationInformationResponse(
            GetTradeActionCancelationInformationRequest infoRequest);

        protected abstract GetTokenResponse ProviderGetToken(GetTokenRequest requestObject);

        /// <summary>
        /// Defaults to true, and subclasses may override it to report that Logout is not needed. It
        /// is not declared on IServerProviderServices, so callers must hold this base type or a
        /// subclass to read it.
        /// </summary>
        public virtual bool IsLogoutNeeded
        {
            get { return true; }
        }

        #endregion

        #region external methods

        public LoginResponse Login(LoginData login)
        {
            return ProviderLogin(login);
        }

        public GetOperatorSiteStateResponse GetOperatorSiteState(GetOperatorSiteStateRequest request)
        {
            return ProviderGetOperatorSiteStateResponse(request);
        }

        public CancelTradeActionResponse CancelTradeAction(CancelTradeActionRequest request)
        {
            return CancelTradeActionResponse(request);
        }

        public GetTradeActionCancelationInformationResponse GetTradeActionCancelationInformation(
            GetTradeActionCancelationInformationRequest infoRequest)
        {
            return GetTradeActionCancelationInformationResponse(infoRequest);
        }

        public LoginResponse QuickDemoLogin()
        {
            return ProviderQuickDemoLogin();
        }

        public LogoutResponse Logout(UserIdentification user)
        {
            return ProviderLogout(user);
        }

        public GetBalanceResponse GetBalance(UserIdentification user)
        {
            return ProviderGetBalance(user);
        }

        public BuyResponse Buy(BuyProperties buyProperties)
        {
            return ProviderBuy(buyProperties);
        }

        public SellResponse Sell(SellProperties sellProperties)
        {
            return ProviderSell(sellProperties);
        }

        public GetReportResponse GetReport(ReportProperties reportProperties)
        {
            return ProviderGetReport(reportProperties);
        }

        /// <summary>
        /// Not declared on IServerProviderServices, so it can be reached only through this class or
        /// a subclass.
        /// </summary>
        public Model.MarketingResponse GetMarketingInfo(MarketingRequest request)
        {
            return ProviderGetMarketingInfo(request);
        }

        public GetTokenResponse GetToken(GetTokenRequest requestObject)
        {
            return ProviderGetToken(requestObject);
        }

        #endregion
    }
}
