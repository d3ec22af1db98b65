namespace SyriNex.BusinessLogic
{
    using System;

    using CA.Framework.Logging;

    using TORDALOR.ZalteZa;
    using TORDALOR.ServerProviderServices;

    using General.Common;
    using Model.Responses;

    /// <summary>
    /// Connector class of MP provider.
    /// </summary>
    public class MPConnector : IServicesConnector
    {
        #region Fields

        private ZalteZa provider;

        private static readonly ILogger Logger = Log.GetLogger("MPConnector");
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the MpConnector class.
        /// </summary>
        /// <param name="Configs">Login response object containing MP configuration.</param>
        public MPConnector(LoginResponse Configs)
        {
            // The provider is built once from the login configuration and shared by every call, so
            // all requests use the settings captured here.
            this.provider = new ZalteZa(Configs);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Calls login operation of provider.
        /// </summary>
        /// <param name="login">Login info needed.</param>
        /// <returns>Result of operation.</returns>
        public LoginResponse Login(Model.LoginData login)
        {
            // Like every delegating call below, any exception from the provider is logged and
            // turned into the GeneralError reply, so callers must check the reply rather than
            // catch.
            return this.Get(p => p.Login(login), LoginResponse.GeneralError);
        }


        /// <summary>
        /// Takes no login data; failures return the same GeneralError reply as a normal login.
        /// </summary>
        public LoginResponse QuickDemoLogin()
        {
            return this.Get(p => p.QuickDemoLogin(), LoginResponse.GeneralError);
        }

        /// <summary>
        /// Always throws; unlike the delegating calls, this exception is not caught here and
        /// reaches the caller.
        /// </summary>
        public LoginResponse GetOperatorConfigs(Model.LoginData login)
        {
            throw new NotImplementedException("Not implemented for MP Connector");
        }

        /// <summary>
        /// Always throws and the exception is not turned into an error reply.
        /// </summary>
        public SendUserReportedIssueResponse SendUserReportedIssue(Model.Requests.SendUserReportedIssueRequest request)
        {
            throw new NotImplementedException("Not implemented for MP Connector");
        }

        /// <summary>
        /// Calls logout operation of provider.
        /// </summary>
        /// <param name="user">Logout info needed.</param>
        /// <returns>Result of operation.</returns>
        public Model.LogoutResponse Logout(Model.UserIdentification user)
        {
            return this.Get(p => p.Logout(user), Model.LogoutResponse.GeneralError);
        }

        /// <summary>
        /// Calls GetBalance operation of provider.
        /// </summary>
        /// <param name="user">Balance info needed.</param>
        /// <returns>Result of operation.</returns>
        public Model.GetBalanceResponse GetBalance(Model.UserIdentification user)
        {
            return this.Get(p => p.GetBalance(user), Model.GetBalanceResponse.GeneralError);
        }

        /// <summary>
        /// Always throws InvalidOperationException, so callers must not route marketing requests
        /// through this connector.
        /// </summary>
        public Model.MarketingResponse GetMarketingInfo(Model.MarketingRequest req)
        {
            throw new InvalidOperationException("MPConnector doesn't support GetMarketingInfo method!");
        }
        
        /// <summary>
        /// Calls Buy operation of provider.
        /// </summary>
        /// <param name="buyProperties">Buy info needed.</param>
        /// <returns>Result of operation.</returns>
        public Model.BuyResponse Buy(Model.BuyProperties buyProperties)
        {
            return this.Get(p => p.Buy(buyProperties), Model.BuyResponse.GeneralError); 
        }

        /// <summary>
        /// Calls Sell operation of provider.
        /// </summary>
        /// <param name="sellProperties">Sell info needed.</param>
        /// <returns>Result of operation.</returns>
        public Model.SellResponse Sell(Model.SellProperties sellProperties)
        {
            return this.Get(p => p.Sell(sellProperties), Model.SellResponse.GeneralError);
        }

        /// <summary>
        /// Calls GetReport operation of provider.
        /// </summary>
        /// <param name="reportProperties">GetReport info needed.</param>
        /// <returns>Report of current user.</returns>
        public Model.GetReportResponse GetReport(Model.ReportProperties reportProperties)
        {
            return this.Get(p => p.GetReport(reportProperties), Model.GetReportResponse.GeneralError);
        }

        
        /// <summary>
        /// MP doesn't support subscriptions.
        /// </summary>
        public Model.SignalSubscriptionResponse GetUserSignalSubscriptions(Model.GetSignalSubscriptionRequest requestData)
        {
            // Always throws rather than returning an error reply, because this connector has no
            // subscription support.
            throw new InvalidOperationException("MPConnector doesn't support GetUserSignalSubscriptions method!");
        }

        /// <summary>
        /// Failures come back as GetOperatorSiteStateResponse.GeneralError rather than an
        /// exception.
        /// </summary>
        public GetOperatorSiteStateResponse GetOperatorSiteState(Model.Requests.GetOperatorSiteStateRequest request)
        {
            return this.Get(p => p.GetOperatorSiteState(request), GetOperatorSiteStateResponse.GeneralError);
        }

        /// <summary>
        /// Cancels a trade action by making a Cancel Sell trade request. 
        /// </summary>
        /// <param name="request">Contains the signal id of the signal to cancel.</param>
        /// <returns>Response for the request.</returns>
        public CancelTradeActionResponse CancelTradeAction(Model.Requests.CancelTradeActionRequest request)
        {
            // A cancellation that fails in transport returns the GeneralError reply, which the
            // caller cannot tell apart from a server refusal of that shape.
            return this.Get(p => p.CancelTradeAction(request), CancelTradeActionResponse.GeneralError);
        }

        /// <summary>
        /// Retreive information pertaining to the possible action cancelation.
        /// </summary>
        /// <param name="infoRequest">Contains the signal id of the signal to get info for.</param>
        /// <returns>Response for the request.</returns>
        public GetTradeActionCancelationInformationResponse GetTradeActionCancelationInformation(
            Model.Requests.GetTradeActionCancelationInformationRequest infoRequest)
        {
            return this.Get(p => p.GetTradeActionCancelationInformation(infoRequest), GetTradeActionCancelationInformationResponse.GeneralError);
        }

        /// <summary>
        /// Retrieves the token to verify a request has come from the expected sender.
        /// </summary>
        /// <param name="requestObject">The token request.</param>
        /// <returns>Response for the request.</returns>
        public GetTokenResponse GetToken(Model.Requests.GetTokenRequest requestObject)
        {
            return this.Get(p => p.GetToken(requestObject), GetTokenResponse.GeneralError);
        }

        /// <summary>
        /// Make a method call to the server - cover general exception paths.
        /// </summary>
        /// <typeparam name="TOut">Response type.</typeparam>
        /// <param name="action">Request method to invoke.</param>
        /// <param name="defaultResponse">Object to return in case of exception during method call.</param>
        /// <returns>Response object.</returns>
        private TOut Get<TOut>(Func<IServerProviderServices, TOut> action, TOut defaultResponse)
        {
            // Catches every exception type, including programming errors inside the lambda, so
            // only the log shows the real cause.
            try
            {
                return action.Invoke(this.provider);
            }
            catch(Exception ex)
            {
                Logger.LogError("Error in MPConnector", ex);
                // The same default instance is handed back on every failure, so callers should
                // treat it as read-only.
                return defaultResponse;
            }
        }
        #endregion
    }
}
