using CA.Framework;
using CA.Framework.Logging;
using Model;
using Model.Requests;
using Model.Responses;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Windows;
using SyriNex.BusinessLogic;

namespace SyriNex
{
    /// <summary>
    /// A Services connector for querying the Third-Party Web Services
    /// </summary>
    public class SWSConnector : IServicesConnector
    {
        #region Fields

        /// <summary>
        /// A client to query and post data on the server
        /// </summary>
        HttpClient client;

        /// <summary>
        /// Log for this class instances.
        /// </summary>
        private static readonly ILogger Logger = Log.GetLogger("SWSConnector");

        #endregion

        /// <summary>
        /// Creates a connector to the specified Services url
        /// </summary>
        /// <param name="serverUrl"></param>
        public SWSConnector(string serverUrl)
        {
            // The 100-second timeout is set on the client and applies to every request.
            client = new HttpClient();
            client.BaseAddress = new Uri(serverUrl);
            client.Timeout = TimeSpan.FromSeconds(100);
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Sends a login attempt to the SWS
        /// </summary>
        /// <param name="login">The login details</param>
        /// <returns>The login response from the SWS</returns>
        public LoginResponse Login(LoginData login)
        {
            // Each wrapper returns the GeneralError instance when the call fails, so callers never
            // receive null from a transport failure.
            return Post<LoginData, LoginResponse>("User/Login", login, LoginResponse.GeneralError);
        }

        public LoginResponse QuickDemoLogin()
        {
            throw new NotImplementedException("Quick demo login is not implemented for SWS connector");
        }

        public SendUserReportedIssueResponse SendUserReportedIssue(SendUserReportedIssueRequest request)
        {
            return Post<SendUserReportedIssueRequest, SendUserReportedIssueResponse>(
                "User/SendUserReportedIssue", request, SendUserReportedIssueResponse.GeneralError);
        }

        /// <summary>
        /// Gets the operator configs from the SWS
        /// </summary>
        /// <param name="login">The login details</param>
        /// <returns>The login response from the SWS</returns>
        public LoginResponse GetOperatorConfigs(LoginData login)
        {
            return Post<LoginData, LoginResponse>("User/GetOperatorConfigs", login, LoginResponse.GeneralError);
        }

        /// <summary>
        /// Sends a logout requset to the SWS
        /// </summary>
        /// <param name="user">The user details</param>
        /// <returns>The logout success result from the SWS</returns>
        public LogoutResponse Logout(UserIdentification user)
        {
            return Post<UserIdentification, LogoutResponse>("User/Logout", user, LogoutResponse.GeneralError);
        }

        /// <summary>
        /// Gets balance info for a user from the SWS
        /// </summary>
        /// <param name="user">The user to get balance info for</param>
        /// <returns>The balance info from the SWS</returns>
        public GetBalanceResponse GetBalance(UserIdentification user)
        {
            return Post<UserIdentification, GetBalanceResponse>("User/GetBalance", user, GetBalanceResponse.GeneralError);
        }

        public MarketingResponse GetMarketingInfo(MarketingRequest req)
        {
            return Post<MarketingRequest, MarketingResponse>("User/GetMarketingInfo", req, MarketingResponse.GeneralError);
        }
        
        /// <summary>
        /// Sends a buy requset to the SWS
        /// </summary>
        /// <param name="buyProperties">Buy properties</param>
        /// <returns>The buy resonse</returns>
        public BuyResponse Buy(BuyProperties buyProperties)
        {
            return Post<BuyProperties, BuyResponse>("Trade/Buy", buyProperties, BuyResponse.GeneralError, 15);
        }
        
        /// <summary>
        /// Sends a sell requset to the SWS
        /// </summary>
        /// <param name="sellProperties">Sell properties</param>
        /// <returns>The sell resonse</returns>
        public SellResponse Sell(SellProperties sellProperties)
        {
            return Post<SellProperties, SellResponse>("Trade/Sell", sellProperties, SellResponse.GeneralError, 15);
        }

        /// <summary>
        /// Gets trade reports from the SWS
        /// </summary>
        /// <param name="reportProperties">Report properties</param>
        /// <returns>Trencd reports</returns>
        public GetReportResponse GetReport(ReportProperties reportProperties)
        {
            return Post<ReportProperties, GetReportResponse>("Report/GetReport", reportProperties, GetReportResponse.GeneralError);
        }

        public GetOperatorSiteStateResponse GetOperatorSiteState(GetOperatorSiteStateRequest request)
        {
            // This endpoint has no controller prefix, unlike the other calls.
            return Post<GetOperatorSiteStateRequest, GetOperatorSiteStateResponse>("IsOperatorSiteActive", request, GetOperatorSiteStateResponse.GeneralError);
        }

        public SignalSubscriptionResponse GetUserSignalSubscriptions(GetSignalSubscriptionRequest requestData )
        {
            return Post<GetSignalSubscriptionRequest, SignalSubscriptionResponse>("Signals/GetUserSignalSubscriptions", requestData, SignalSubscriptionResponse.GeneralError);
        }
        #region Private Helpers

        /// Execute HTTP post command to external (SWS) server
        private TOut Post<TIn, TOut>(string endpoint, TIn requestData, TOut defaultResponse, int timeoutSeconds = 100)
        {
            // Every call is an HTTP POST with a JSON body.
            try 
            {
                // Result blocks the calling thread until the reply arrives; on the UI thread the
                // window freezes for up to the timeout.
                var response = client.PostAsJsonAsync(endpoint, requestData, new CancellationTokenSource(TimeSpan.FromSeconds(timeoutSeconds)).Token).Result;
                if (response.IsSuccessStatusCode)
                {
                    // A 2xx reply whose body is empty or cannot be deserialized throws, is caught
                    // below, and returns the default response.
                    return response.Content.ReadAsAsync<TOut>().Result;
                }
                else
                {
                    Logger.LogError(string.Format("Error in {0} - {1}",endpoint,response.ReasonPhrase));
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Error in {0}", endpoint), ex);
            }
            // Non-success status codes and exceptions both end here and return the same default
            // response.
            return defaultResponse;
        }

        #endregion

        public CancelTradeActionResponse CancelTradeAction(CancelTradeActionRequest request)
        {
            throw new NotImplementedException("Cancel Trade action request is not implemented for SWS connector");
        }

        public GetTradeActionCancelationInformationResponse GetTradeActionCancelationInformation(GetTradeActionCancelationInformationRequest infoRequest)
        {
            throw new NotImplementedException("Get Trade Action Cancelation Information request is not implemented for SWS connector");
        }


        public GetTokenResponse GetToken(GetTokenRequest requestObject)
        {
            throw new NotImplementedException();
        }
    }
}
