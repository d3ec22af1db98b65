/*
 * Connects the provider base class to a remote trading service that exchanges JSON over HTTP. Each
 * override builds a request model and sends it through the shared Post helper, which uses one
 * HttpClient set up by the constructor. A reply that is null or carries errors becomes either a
 * mapped error code or a general error result. Both login paths chain into a second call that
 * fetches trader parameters with the new session ID. Reports use a fixed column list and filters,
 * then map each row by column name. Marketing data goes to its own address with a separately
 * signed request and a separate client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using Model;
using Model.Requests;
using Model.Responses;
using NLog;
using TORDALOR.ZalteZa.Models;
using TORDALOR.ServerProviderServices;

namespace TORDALOR.ZalteZa
{
    /// <summary>
    /// Holds per-operator settings that are read once in a constructor. Later calls only read these
    /// settings, because their setters are private and no method assigns them after construction.
    /// </summary>
    public class ZalteZa : BaseServerProvider
    {
        #region Members

        /// <summary>
        /// Base address of the shared client. Endpoint names such as "Login" are resolved against
        /// it. If the address ends in a slash, its last path segment is kept; if it does not, the
        /// endpoint name replaces that segment.
        /// </summary>
        private string ZalreLioServerUrl { get; set; }
        private string OperatorName { get; set; }
        /// <summary>
        /// Parsed once at construction and used only as the value of the OperatorID filter in
        /// report requests.
        /// </summary>
        private int OperatorId { get; set; }
        private string SecretKey { get; set; }
        /// <summary>
        /// Sent by the quick demo login. The normal login sends the client's AppVersion instead.
        /// </summary>
        private string Version { get; set; }
        private string MarketingApiUrl { get; set; }
        private string MarketingSecretKey { get; set; }
        /// <summary>
        /// An empty string means the setting was absent, and quick demo requests are then sent
        /// without a currency.
        /// </summary>
        private string QuickDemoLoginCurrency {get;set;}
        /// <summary>
        /// One instance is shared by every Post call. Its base address, timeout and Accept header
        /// are fixed when it is built.
        /// </summary>
        private HttpClient client { get; set; }
        /// <summary>
        /// The T and Z in this mask are not format specifiers, so they are written out literally.
        /// The DateTime is formatted as it stands, with no time zone conversion. Report date
        /// filters and the marketing timestamp both use this mask.
        /// </summary>
        private const string DATETIMEMASK = "yyyy-MM-ddTHH:mm:ssZ";
        /// <summary>
        /// Static, so every instance shares it. Each run of the first constructor overwrites the
        /// value seen by all other instances.
        /// </summary>
        public static TimeSpan TimeOut { get; set; }

        /// <summary>
        /// Always reports MainProvider, whatever configuration the instance was built from.
        /// </summary>
        public override EProviderID ProviderID
		{
            get 
            {
                return EProviderID.MainProvider;
            }
        }
        #endregion // Members

        #region Constructor
        /// <summary>
        /// Reads settings from the operator config dictionary of a login response. Every key except
        /// the quick demo currency is required, and a missing one makes the indexer throw
        /// KeyNotFoundException. Timeouts is taken as seconds, so a value of 30 gives each request
        /// a 30-second limit.
        /// </summary>
        public ZalteZa(Model.Responses.LoginResponse configs)
        {
            TimeOut = TimeSpan.FromSeconds(configs.ProviderConfigurationData.Timeouts);
            ZalreLioServerUrl = configs.OperatorConfigs[(int)EOperatorConfigKeys.ZalreLioUrl];
            OperatorName = configs.OperatorConfigs[(int)EOperatorConfigKeys.OperatorName];
            // int.Parse throws FormatException on text that is not an integer, and construction
            // then fails.
            OperatorId = int.Parse(configs.OperatorConfigs[(int)EOperatorConfigKeys.ZalreLioOperatorId]);
            SecretKey = configs.OperatorConfigs[(int)EOperatorConfigKeys.ZalreLioSecretKey];
            Version = configs.OperatorConfigs[(int)EOperatorConfigKeys.ZalreLioVersion];
            MarketingApiUrl = configs.OperatorConfigs[(int)EOperatorConfigKeys.ZalreLioMarketingApiUrl];
            MarketingSecretKey = configs.OperatorConfigs[(int)EOperatorConfigKeys.ZalreLioMarketingSecretKey];

            // The quick demo currency is the only optional key, so its presence is checked before
            // reading it.
            if (configs.OperatorConfigs.ContainsKey((int)EOperatorConfigKeys.ZalreLioQuickDemoLoginCurrency))
            {
                QuickDemoLoginCurrency = configs.OperatorConfigs[(int)EOperatorConfigKeys.ZalreLioQuickDemoLoginCurrency];
            }
            else
            {
                QuickDemoLoginCurrency = string.Empty;
            }

            // The client is created after TimeOut has been assigned above, so it picks up the
            // value just configured.
            client = new HttpClient
            {
                BaseAddress = new Uri(ZalreLioServerUrl),
                                Timeout = TimeOut
            };
            // Asks the back end for JSON. Post relies on this when it parses the body with
            // ReadAsAsync.
            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Reads the same keys from a raw dictionary, with the same required and optional keys.
        /// This constructor does not assign TimeOut, so the client takes whatever value the static
        /// property holds at this point.
        /// </summary>
        public ZalteZa(Dictionary<int, string> config)
        {
            ZalreLioServerUrl = config[(int)EOperatorConfigKeys.ZalreLioUrl];
            OperatorName = config[(int)EOperatorConfigKeys.OperatorName];
            OperatorId = int.Parse(config[(int)EOperatorConfigKeys.ZalreLioOperatorId]);
            SecretKey = config[(int)EOperatorConfigKeys.ZalreLioSecretKey];
            Version = config[(int)EOperatorConfigKeys.ZalreLioVersion];
            MarketingApiUrl = config[(int)EOperatorConfigKeys.ZalreLioMarketingApiUrl];
            MarketingSecretKey = config[(int)EOperatorConfigKeys.ZalreLioMarketingSecretKey];

            if (config.ContainsKey((int)EOperatorConfigKeys.ZalreLioQuickDemoLoginCurrency))
            {
                QuickDemoLoginCurrency = config[(int)EOperatorConfigKeys.ZalreLioQuickDemoLoginCurrency];
            }
            else
            {
                QuickDemoLoginCurrency = string.Empty;
            }

            client = new HttpClient
            {
                BaseAddress = new Uri(ZalreLioServerUrl),
                                Timeout = TimeOut
            };
            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
        }

        #endregion // Constructors

        /// <summary>
        /// Logs in with the caller's credentials and then calls FillTraderParams, so a successful
        /// result needs two successful back-end calls. If the second call fails, the caller gets
        /// LoginResponse.GeneralError even though the first call created a session.
        /// </summary>
        protected override Model.Responses.LoginResponse ProviderLogin(Model.LoginData login)
        {
            // Both version and clientApplication come from the caller's AppVersion. The
            // application text is a fixed label, a space, then that version.
            var request = new LoginRequest
            {
                username = login.Username,
                password = login.Password,
                operatorName = OperatorName,
                version = login.AppVersion,
                clientApplication = "10Trader " + login.AppVersion
            };

            var response = Post<LoginRequest, Models.LoginResponse>("Login", request);
            if (response == null || response.hasErrors)
            {
                // A null response passes an empty error list, so the mapped code comes out as
                // GeneralError.
                return new Model.Responses.LoginResponse { ErrorMessage = string.Empty, ErrorCode = HandleLoginError(response != null ? response.errors : new ErrorMessage[] { }) };
            }

            // The response constructor takes the trader ID as text, so the numeric ID is
            // converted. Only the session and trader IDs carry over into FillTraderParams.
            var loginResponse = new Model.Responses.LoginResponse(response.data.sessionID, response.data.traderID.ToString());
            return FillTraderParams(loginResponse);
        }

        /// <summary>
        /// The request and response models pass through Post unchanged. If the call fails, the site
        /// is reported as active, so a back-end outage does not mark the site as down.
        /// </summary>
        protected override Model.Responses.GetOperatorSiteStateResponse ProviderGetOperatorSiteStateResponse(Model.Requests.GetOperatorSiteStateRequest request)
        {
            var response = Post<Model.Requests.GetOperatorSiteStateRequest, Model.Responses.GetOperatorSiteStateResponse>("IsOperatorSiteActive", request);
            if (response == null || response.hasErrors)
            {
                Logger.Warn("Get operator site state failed");
                return new Model.Responses.GetOperatorSiteStateResponse {isActive = true};
            }
            return new Model.Responses.GetOperatorSiteStateResponse {isActive = response.data.isActive };
		}

        /// <summary>
        /// Needs no credentials. It sends the configured Version rather than an application version
        /// from the client.
        /// </summary>
        protected override Model.Responses.LoginResponse ProviderQuickDemoLogin()
        {
            var request = new QuickDemoLoginRequest
            {
                operatorName = OperatorName,
                version = Version,
                clientApplication = "10Trader",
            };

            // Without a configured currency, the request's currency field keeps its default value.
            if (!String.IsNullOrEmpty(QuickDemoLoginCurrency))
            {
                request.currency = this.QuickDemoLoginCurrency;
            }

            var response = Post<QuickDemoLoginRequest, QuickDemoLoginResponse>("QuickDemoLogin", request);
            if (response == null || response.hasErrors)
            {
                return new Model.Responses.LoginResponse { ErrorMessage = string.Empty, ErrorCode = HandleLoginError(response != null ? response.errors : new ErrorMessage[] { }) };
            }

            var loginResponse = new Model.Responses.LoginResponse(response.data.sessionID, response.data.traderID.ToString());
            return FillTraderParams(loginResponse);
        }

        /// <summary>
        /// Fetches trader parameters for the session in a login result. It builds a new
        /// LoginResponse from the same session and trader IDs plus the trader's name, currency and
        /// investment limits. No other field of the input response is copied.
        /// </summary>
        private Model.Responses.LoginResponse FillTraderParams(Model.Responses.LoginResponse response)
        {
            var traderParamsRequest = new GetTraderParamsRequest
            {
                sessionID = response.SessionID
            };

            var traderParamsResponse = Post<GetTraderParamsRequest, GetTraderParamsResponse>("GetTraderParams", traderParamsRequest);
            if (traderParamsResponse == null || traderParamsResponse.hasErrors)
            {
                // Error codes and descriptions are joined one per line. A null response logs an
                // empty error text.
                string errors = traderParamsResponse != null ? string.Join(Environment.NewLine, traderParamsResponse.errors.Select(x => x.errorCode + " - " + x.description)) : string.Empty;
                Logger.Warn("ZalreLio Provider GetTraderParams: " + errors);
                return Model.Responses.LoginResponse.GeneralError;
            }
            // LotSize can hold a comma-separated list. Split always returns at least one piece, so
            // the first piece is the one parsed: "0.5,1,2" gives 0.5 and "2" gives 2. double.Parse
            // reads the text using the current culture.
            var loginResponse = new Model.Responses.LoginResponse(response.SessionID, response.TraderID)
            {
                TraderFirstName = traderParamsResponse.data.FirstName,
                TraderLastName = traderParamsResponse.data.LastName,
                CurrencyID = traderParamsResponse.data.CurrencyID,
                CurrencyText = traderParamsResponse.data.CurrencyCode,
                LotAmount = traderParamsResponse.data.LotSize.Split(',').Any() ? double.Parse(traderParamsResponse.data.LotSize.Split(',').First()) : double.Parse(traderParamsResponse.data.LotSize),
                MinInvestmentAmount = traderParamsResponse.data.MinInvestment,
                MaxInvestmentAmount = traderParamsResponse.data.MaxInvestment,
                InvestmentIntervalAmount = traderParamsResponse.data.PurchaseSliderInterval,
            };
            return loginResponse;
        }

        /// <summary>
        /// A successful cancel returns an empty response. On failure, the back-end codes are mapped
        /// by HandleCancelTradeActionError, and a null reply maps to its general error.
        /// </summary>
        protected override Model.Responses.CancelTradeActionResponse CancelTradeActionResponse(Model.Requests.CancelTradeActionRequest request)
        {
            var response = Post<Model.Requests.CancelTradeActionRequest, Model.Responses.CancelTradeActionResponse>("CancelTradeAction", request);
            if (response == null || response.hasErrors)
            {
                Logger.Warn("Cancel trade action failed");
                return new Model.Responses.CancelTradeActionResponse { ErrorMessage = string.Empty, ErrorCode = HandleCancelTradeActionError(response != null ? response.errors : new ErrorMessage[] { }) };
            }
            return new Model.Responses.CancelTradeActionResponse();
        }

        /// <summary>
        /// On failure, the back-end error codes are not mapped; the result always carries -1 and a
        /// fixed message. On success, only the three cancellation fields are copied from the reply.
        /// </summary>
        protected override Model.Responses.GetTradeActionCancelationInformationResponse GetTradeActionCancelationInformationResponse(Model.Requests.GetTradeActionCancelationInformationRequest infoRequest)
        {
            var response = Post<Model.Requests.GetTradeActionCancelationInformationRequest, Model.Responses.GetTradeActionCancelationInformationResponse>("GetTradeActionCancellationInformation", infoRequest);
            if (response == null || response.hasErrors)
            {
                Logger.Warn("Get Trade Action Cancelation Information request failed");
                return new Model.Responses.GetTradeActionCancelationInformationResponse(-1, "Error in Get Trade Action Cancelation Information");
            }

            var infoResponse = new Model.Responses.GetTradeActionCancelationInformationResponse
            {
                CancellableUntil = response.data.CancellableUntil,
                CancellationFee = response.data.CancellationFee,
                IsCancellable = response.data.IsCancellable
            };
            return infoResponse;
        }

        /// <summary>
        /// Success carries both the main balance and the bonus balance. Any failure, including a
        /// null reply, gives the shared GeneralError result.
        /// </summary>
        protected override Model.GetBalanceResponse ProviderGetBalance(UserIdentification user)
        {
            var request = new GetBalanceRequest { sessionID = user.SessionID };
            var response = Post<GetBalanceRequest, Models.GetBalanceResponse>("GetBalance", request);
            if (response != null && !response.hasErrors)
            {
                return new Model.GetBalanceResponse(response.data.balance, response.data.bonusBalance);
            }
            return Model.GetBalanceResponse.GeneralError;
        }

        protected override Model.LogoutResponse ProviderLogout(UserIdentification user)
        {
            var request = new LogoutRequest { sessionID = user.SessionID };
            Post<LogoutRequest, Models.LogoutResponse>("Logout", request);
            // Logout always reports success. The back-end result is ignored, and Post only logs
            // failures.
            return Model.LogoutResponse.Success;
        }

        /// <summary>
        /// Maps buy properties onto the back-end request. The lot fields are filled only for
        /// sub-option buys, and tradeActionType is chosen from the option type and direction below.
        /// </summary>
        protected override Model.BuyResponse ProviderBuy(Model.BuyProperties buyProperties)
        {
            var request = new Models.BuyRequest
            {
                amount = buyProperties.Amount,
                additionalStrike = buyProperties.AdditionalStrike,
                clientType = 4, //HTML5 Application
                optionInstanceID = buyProperties.OptionID,
                optionType = buyProperties.OptionType,
                sessionID = buyProperties.User.SessionID,
                strike = buyProperties.Strike,
            };

            // A sub-option takes precedence over the option type, so its 9/8 trade action types
            // apply whatever optionType holds. The Up branch picks the first number of each pair
            // and every other invest type the second. If no branch matches, tradeActionType keeps
            // its default value.
            if(buyProperties.SuboptionId != null)
            {
                // The nullable sub-option ID was checked just above, so this cast cannot fail.
                request.subOptionInstanceID = (int)buyProperties.SuboptionId;
                // LotAmount.Value throws InvalidOperationException when LotAmount is null, so
                // sub-option buys must carry a lot amount.
                request.lotAmount = (decimal)buyProperties.LotAmount.Value;
                request.lotPremium = buyProperties.Amount;
                request.lotSize = buyProperties.LotSize;
                request.tradeActionType = (buyProperties.InvestType == EInvestType.Up ? 9 : 8);

            }
            else if (request.optionType == (int)EMPOptionType.Regular)
            {
                request.tradeActionType = (buyProperties.InvestType == EInvestType.Up ? 2 : 1);
            }
            else if (request.optionType == (int)EMPOptionType.Multiple)
            {
                request.tradeActionType = (buyProperties.InvestType == EInvestType.Up ? 3 : 4);
            }
            else if (request.optionType == (int)EMPOptionType.Perpetual)
            {
                // Perpetual options use 5 for every invest type, so direction is not considered
                // here.
                request.tradeActionType = 5;
            }
            else if (request.optionType == (int)EMPOptionType.Life)
            {
                request.tradeActionType = (buyProperties.InvestType == EInvestType.Up ? 7 : 6);
            }
            

            // The reply's data is read directly as the caller's BuyResponse type, and only its
            // TradeActionID is used.
            var response = Post<Models.BuyRequest, Model.BuyResponse>("Buy", request);
            if (response == null || response.hasErrors)
            {
                // Back-end errors become a buy error code through HandleBuyError. A null reply
                // passes an empty list and so gives GeneralError.
                return new Model.BuyResponse {ErrorCode = HandleBuyError(response != null ? response.errors : new ErrorMessage[] { }), ErrorMessage = string.Empty };
            }
            else if (response.data != null)
            {
                var buyResponse = new Model.BuyResponse
                {
                    TradeActionID = response.data.TradeActionID
                };
                return buyResponse;
            }
            // The call succeeded but returned no data, so the response has no TradeActionID set.
            return new Model.BuyResponse();
        }

        /// <summary>
        /// Sends the sell price as a decimal with the session and trade action. Unlike Buy, any
        /// failure here gives the plain GeneralError, with no mapping of back-end codes.
        /// </summary>
        protected override Model.SellResponse ProviderSell(Model.SellProperties sellProperties)
        {
            var request = new Models.SellRequest
            {
                sellPrice = (decimal)sellProperties.SellPrice,
                sessionID = sellProperties.User.SessionID,
                tradeActionID = sellProperties.TradeActionID
            };

            var response = Post<Models.SellRequest, Models.SellResponse>("Sell", request);
            if (response != null && !response.hasErrors)
            {
                return new Model.SellResponse();
            }
            return Model.SellResponse.GeneralError;
        }

        /// <summary>
        /// Builds a trade-action report for the caller's trader and this operator, sorted by
        /// trading time with the newest first. It then converts each returned row into a ReportRow.
        /// </summary>
        protected override Model.GetReportResponse ProviderGetReport(Model.ReportProperties reportProperties)
        {
            // Both the properties and the user are needed for the session ID and the TraderID
            // filter, so a missing one ends the call before any request is sent.
            if (reportProperties == null || reportProperties.User == null)
            {
                Logger.Error("Invalid reportProperties");
                return GetReportResponse.GeneralError;
            }

            // The rows are read back by these column names below. Any column read in the mapping
            // must also be requested here.
            ReportRequest request = new ReportRequest
            {
                sessionID = reportProperties.User.SessionID,
                reportName = "traderTradeActions",
                sortColumn = "TradingTime",
                sortDirection = "desc",
                columns = new string[]
                        {
                            "AssetName",
                            "TradingStrike",
                            "TradeType",
                            "TradingTime",
                            "Status",
                            "OptionInstanceExpirationTime",
                            "CloseTime",
                            "AdditionalStrike",
                            "ExpirationType",
                            "CloseStrike",
                            "MoneyInvestment",
                            "TraderIncome",
                            "TradeActionID",
                            "Lots",
                            "LotSize",
                            "MarketRate",
                            "OptionInstanceExpirationValue",
                            "Duration",
                            "Premium"
                        },
                filters = new ReportFilter[]
                        {
                            new ReportFilter
                            {
                                // These filters restrict rows to one trader, one operator and a
                                // trading-time window. Without FromDate the window starts seven
                                // days before the current UTC time, and without ToDate it ends at
                                // the current UTC time. So if both are null, the last seven days
                                // up to the call are covered.
                                filterColumn = "TraderID",
                                filterOperator = "=",
                                filterValue = reportProperties.User.TraderID,
                            },
                            new ReportFilter
                            {
                                filterColumn = "OperatorID",
                                filterOperator = "=",
                                filterValue = OperatorId,
                            },
                            new ReportFilter
                            {
                                filterColumn = "TradingTime",
                                filterOperator = ">=",
                                filterValue = reportProperties.FromDate.HasValue ? reportProperties.FromDate.Value.ToString(DATETIMEMASK) : DateTime.UtcNow.AddDays(-7).ToString(DATETIMEMASK),
                            },
                            new ReportFilter
                            {
                                filterColumn = "TradingTime",
                                filterOperator = "<=",
                                filterValue = reportProperties.ToDate.HasValue ? reportProperties.ToDate.Value.ToString(DATETIMEMASK) : DateTime.UtcNow.ToString(DATETIMEMASK),
                            },
                        }
            };

            var response = Post<ReportRequest, ReportResponse>("GetReport", request);

            if (response == null || response.hasErrors)
            {
                return Model.GetReportResponse.GeneralError;
            }

            // A reply with no errors can still lack data, and mapping its rows would then
            // dereference null.
            if (response.data == null)
            {
                Logger.Error("Invalid report response: data is null");
                return GetReportResponse.GeneralError;
            }

            // Text columns become null when absent. Premium and TradingStrike default to 0 when
            // null, and MarketRate and OptionInstanceExpirationValue default to "0". CloseStrike,
            // MoneyInvestment and TraderIncome become null when null or empty. Date and enum
            // columns are cast directly, so those values must be present and of the expected type.
            var reportResponse = new GetReportResponse
            {
                Rows = response.data.results.Select(x => new Model.ReportRow
                {
                    TradeActionID = x["TradeActionID"].ToString(),
                    AssetName = (x["AssetName"] != null ? x["AssetName"].ToString() : null),
                    LotSize = (x["LotSize"] != null ? x["LotSize"].ToString() : null),
                    LotAmount = (x["Lots"] != null ? x["Lots"].ToString() : null),
                    Premium = double.Parse(x["Premium"] != null ? x["Premium"].ToString() : "0"),
                    TradingStrike = Convert.ToDecimal(x["TradingStrike"] != null ? x["TradingStrike"].ToString() : "0"),
                    TradeType = (EMPTradeActionType)Convert.ToInt32(x["TradeType"]),
                    TradingTime = (DateTime)x["TradingTime"],
                    Status = (EMPTradeActionStatus)Convert.ToInt32(x["Status"]),
                    OptionInstanceExpirationTime = (DateTime)x["OptionInstanceExpirationTime"],
                    CloseStrike = GetIfNotEmpty(x["CloseStrike"]),
                    MoneyInvestment = GetIfNotEmpty(x["MoneyInvestment"]),
                    TraderIncome = GetIfNotEmpty(x["TraderIncome"]),
                    CloseTime = (DateTime)x["CloseTime"],
                    ExpirationType = (EMPExpirationType)Convert.ToInt32(x["ExpirationType"]),
                    AdditionalStrike = Convert.ToDecimal(x["AdditionalStrike"]),
                    MarketRate = Convert.ToDecimal(x["MarketRate"] ?? "0"),
                    OptionInstanceExpirationValue = Convert.ToDecimal(x["OptionInstanceExpirationValue"] ?? "0")
                }).ToArray(),
            };
            return reportResponse;
        }

        /// <summary>
        /// Fetches the trader's VIP status and points from the marketing API. It sends a GetTrader
        /// request signed with the marketing secret.
        /// </summary>
        protected override Model.MarketingResponse ProviderGetMarketingInfo(Model.MarketingRequest request)
        {
            // The marketing API uses its own base address, so it gets a separate client. No
            // Timeout is set here, so the HttpClient default of 100 seconds applies rather than
            // the configured TimeOut. Exceptions here are not caught the way Post catches them.
            var client = new HttpClient
            {
                BaseAddress = new Uri(MarketingApiUrl)
            };

            client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            // The timestamp is the current time converted to UTC and formatted with the shared
            // mask. The signature hashes this same text.
            var req = new MarketingGetTraderRequest
            {
                operatorName = OperatorName,
                timestamp = DateTime.Now.ToUniversalTime().ToString(DATETIMEMASK),
                currency = request.Currency,
                userName = request.Username
            };
            // Must run after operatorName and timestamp are set, because the signature is computed
            // over them. Changing either field afterwards would make the signature no longer match
            // the request.
            req.signature = MarketingSignRequest(req);

            // .Result blocks the calling thread until the whole response has arrived.
            HttpResponseMessage response = client.PostAsJsonAsync("GetTrader", req).Result;
            if (response.IsSuccessStatusCode)
            {
                var result = response.Content.ReadAsStringAsync().Result;
                var model = Newtonsoft.Json.JsonConvert.DeserializeObject<MarketingGetTraderResponse>(result);
                // Any entry in the errors array is logged line by line and turns the whole call
                // into GeneralError, even if data is also present.
                if (model.errors != null && model.errors.Length > 0)
                {
                    string errors = string.Empty;
                    foreach (var error in model.errors)
                    {
                        errors += error.errorCode + " - " + error.description + Environment.NewLine;
                    }
                    Logger.Error("ZalreLio Provider GetMarketingInfo: " + errors);
                    return Model.MarketingResponse.GeneralError;
                }
                var marketingResponse = new Model.MarketingResponse
                {
                    VipStatus = model.data.VipStatus,
                    VipPoints = model.data.VipPoints,
                    VipTotalPoints = model.data.TotalVipPoints
                };
                return marketingResponse;
            }
            // Only the reason phrase of a non-success status is logged; the body is not read.
            Logger.Error("Error in GetMarketingInfo - " + response.ReasonPhrase);
            return Model.MarketingResponse.GeneralError;
        }

        /// <summary>
        /// On success the back end's data object is returned as it is. Failures return -1 with
        /// either an empty message or the first error's description.
        /// </summary>
        protected override Model.Responses.GetTokenResponse ProviderGetToken(Model.Requests.GetTokenRequest requestObject)
        {
            var response = Post<Model.Requests.GetTokenRequest, Model.Responses.GetTokenResponse>("GetToken", requestObject);
            if (response == null)
            {
                return new Model.Responses.GetTokenResponse(-1, string.Empty);
            }
            // A non-empty errors array counts as a failure, and the first error's description is
            // passed on.
            if (response.hasErrors)
            {
                return new Model.Responses.GetTokenResponse(-1, response.errors.FirstOrDefault().description);
            }
            return response.data;
        }

        /// <summary>
        /// Computes an HMAC-SHA256 keyed with SecretKey over the operator name, the local time text
        /// and SecretKey joined together. The hash is Base64-encoded and then percent-escaped, so
        /// '+', '/' and '=' survive in a URL. DateTime.Now.ToString() depends on the current
        /// culture and changes every second, so calls in different seconds give different
        /// signatures.
        /// </summary>
        public string SignRequest()
        {
            var username = OperatorName;
            var time = DateTime.Now.ToString();
            var pass = SecretKey;
            var preEncoded = string.Format("{0}{1}{2}", username, time, pass);

            var encoding = System.Text.Encoding.UTF8;
            byte[] keyByte = encoding.GetBytes(pass);
            byte[] messageBytes = encoding.GetBytes(preEncoded);
            var hmacsha256 = new System.Security.Cryptography.HMACSHA256(keyByte);
            byte[] hashmessage = hmacsha256.ComputeHash(messageBytes);
            var encodedResult = Convert.ToBase64String(hashmessage);

            return Uri.EscapeDataString(encodedResult);
        }

        /// <summary>
        /// Uses the same scheme as SignRequest, but with MarketingSecretKey and the request's own
        /// timestamp. Because the timestamp travels in the request, the receiver can recompute the
        /// hash from the fields it is sent.
        /// </summary>
        public string MarketingSignRequest(MarketingGetTraderRequest req)
        {
            var username = req.operatorName;
            var time = req.timestamp;
            var pass = MarketingSecretKey;
            var preEncoded = string.Format("{0}{1}{2}", username, time, pass);

            var encoding = System.Text.Encoding.UTF8;
            byte[] keyByte = encoding.GetBytes(pass);
            byte[] messageBytes = encoding.GetBytes(preEncoded);
            var hmacsha256 = new System.Security.Cryptography.HMACSHA256(keyByte);
            byte[] hashmessage = hmacsha256.ComputeHash(messageBytes);
            var encodedResult = Convert.ToBase64String(hashmessage);

            return Uri.EscapeDataString(encodedResult);
        }

        /// <summary>
        /// Turns a report cell into an optional decimal. null and "" give null, "12.5" gives 12.5m,
        /// and text that is not a number makes decimal.Parse throw FormatException.
        /// </summary>
        private static decimal? GetIfNotEmpty(object value)
        {
            if(value == null || string.IsNullOrEmpty(value.ToString()))
            {
                return null;
            }
            return decimal.Parse(value.ToString());
        }
		
        /// <summary>
        /// Returns null on any exception, on a non-success status or on an empty body. Otherwise it
        /// returns the parsed body even when that body carries errors, so callers must still check
        /// hasErrors.
        /// </summary>
        private GenericResponse<TOut> Post<TIn, TOut>(string endpoint, TIn requestData)
            where TOut : class
        {
            lock (new object())
            {
                try
                {
                    // .Result blocks the thread. A failure or timeout surfaces as an exception
                    // caught below.
                    HttpResponseMessage response = client.PostAsJsonAsync(endpoint, requestData).Result;
                    if (response.IsSuccessStatusCode)
                    {
                        // ReadAsAsync picks a formatter from the response content type, which is
                        // why the client asks for JSON in its Accept header.
                        GenericResponse<TOut> result = response.Content.ReadAsAsync<GenericResponse<TOut>>().Result;
                        if (result == null)
                        {
                            Logger.Warn(string.Format("ZalreLio Provider {0}: result data is null", endpoint));
                            return null;
                        }
                        else if (result.errors != null && result.errors.Length > 0)
                        {
                            var errors = string.Empty;
                            foreach (var error in result.errors)
                            {
                                // Invalid-session errors are left out of the log. If they are the
                                // only errors, nothing is logged, but the result is still returned
                                // with them.
                                if (error.errorCode != ErrorCode.AutInvalidSessionID)
                                {
                                    errors += error.errorCode + " - " + error.description + Environment.NewLine;
                                }
                            }
                            if (!string.IsNullOrEmpty(errors))
                            {
                                Logger.Error("ZalreLio Provider: " + errors);
                            }
                        }
                        return result;
                    }
                    else
                    {
                        Logger.Error(string.Format("Error in {0} - {1}", endpoint, response.ReasonPhrase));
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    // Network failures, timeouts and parse failures all end here. Callers see null
                    // and treat it the same as a failed call.
                    Logger.Error(string.Format("Error in {0}", endpoint), ex);
                    return null;
                }
            }
        }
        /// <summary>
        /// The first recognised code wins, because later errors are only checked while the code is
        /// still GeneralError. Unrecognised codes and an empty list both give GeneralError. The full
        /// error list is always logged, even when it is empty.
        /// </summary>
        private int HandleLoginError(IEnumerable<ErrorMessage> errors)
        {
            var errorCode = (int)Model.EErrorLogin.GeneralError;
            var errorsString = string.Empty;
            foreach (var error in errors)
            {
                errorsString += error.errorCode + " - " + error.description + Environment.NewLine;
                // For errors [AutAccountLocked, AutAccountIPBlocked], the first sets
                // AccountIsLocked, so the second is only logged and the result is AccountIsLocked.
                if (errorCode == (int)Model.EErrorLogin.GeneralError)
                {
                    switch (error.errorCode)
                    {
                        case ErrorCode.AutAccountInvalidUsernamePassword:
                            errorCode = (int)Model.EErrorLogin.AccountNotFound;
                            break;
                        case ErrorCode.AutAccountLocked:
                            errorCode = (int)Model.EErrorLogin.AccountIsLocked;
                            break;
                        case ErrorCode.AutAccountIPBlocked:
                            errorCode = (int)Model.EErrorLogin.IPIsBlocked;
                            break;
                    }
                }
            }
            Logger.Warn("ZalreLio Provider Login - Trader Params: " + errorsString);
            return errorCode;
        }

        /// <summary>
        /// Every error overwrites the code, so the last error in the list decides. Unrecognised
        /// codes reset it to GeneralError. For example, [TANotEnoughMoney, unknown] gives
        /// GeneralError, while [unknown, TANotEnoughMoney] gives NotEnoughMoney. An empty list
        /// gives GeneralError, and the list is always logged.
        /// </summary>
        private int HandleBuyError(IEnumerable<ErrorMessage> errors)
        {
            var errorCode = (int)EErrorBuy.GeneralError;
            var errorsString = string.Empty;
            foreach (var error in errors)
            {
                errorsString += error.errorCode + " - " + error.description + Environment.NewLine;
                switch (error.errorCode)
                {
                    case ErrorCode.AutInvalidSessionID:
                        errorCode = (int)EErrorBuy.AutInvalidSessionID;
                        break;
                    case ErrorCode.TAInvalidOptionInstance:
                        errorCode = (int)EErrorBuy.InvalidOptionInstance;
                        break;
                    case ErrorCode.TAExceedMaxTradeActions:
                        errorCode = (int)EErrorBuy.ExceedMaxTradeActions;
                        break;
                    case ErrorCode.TAInvestmentOutOfRange:
                        errorCode = (int)EErrorBuy.InvestmentOutOfRange;
                        break;
                    case ErrorCode.TAExceedMaxProfits:
                        errorCode = (int)EErrorBuy.ExceedMaxProfits;
                        break;
                    case ErrorCode.TAExceedMaxLosses:
                        errorCode = (int)EErrorBuy.ExceedMaxLosses;
                        break;
                    case ErrorCode.TAAddTradeActionFailed:
                        errorCode = (int)EErrorBuy.AddTradeActionFailed;
                        break;
                    case ErrorCode.TANotEnoughMoney:
                        errorCode = (int)EErrorBuy.NotEnoughMoney;
                        break;
                    case ErrorCode.TAInvestAmountTooHigh:
                        errorCode = (int)EErrorBuy.InvestAmountTooHigh;
                        break;
                    case ErrorCode.TAInvestAmountTooLow:
                        errorCode = (int)EErrorBuy.InvestAmountTooLow;
                        break;
                    case ErrorCode.TAExceedMaxTradeVolume:
                        errorCode = (int)EErrorBuy.ExceedMaxTradeVolume;
                        break;
                    case ErrorCode.TAInvalidTradingStrike:
                        errorCode = (int)EErrorBuy.InvalidTradingStrike;
                        break;
                    case ErrorCode.TAExceedMaxTraderExposure:
                        errorCode = (int)EErrorBuy.ExceedMaxTraderExposure;
                        break;
                    case ErrorCode.TAExceedMaxMarginToAllowTrade:
                        errorCode = (int)EErrorBuy.ExceedMaxMarginToAllowTrade;
                        break;
                    case ErrorCode.TAMinMarginTimeToAllowTrade:
                        errorCode = (int)EErrorBuy.MinMarginTimeToAllowTrade;
                        break;
                    case ErrorCode.TAInvalidTradeActionID:
                        errorCode = (int)EErrorBuy.InvalidTradeActionID;
                        break;
					case ErrorCode.TATradingNotAllowed:
                        errorCode = (int)EErrorBuy.TradingNotAllowed;
                        break;
                    case ErrorCode.MaxLossPerDayExceeded:
                        errorCode = (int)EErrorBuy.MaxLossPerDayExceeded;
                        break;
                    case ErrorCode.AccPlayerIsSuspended:
                        errorCode = (int)EErrorBuy.AccPlayerIsSuspended;
                        break;
                    case ErrorCode.GeneralError:
                        errorCode = (int)EErrorBuy.GeneralError;
                        break;
                    default:
                        errorCode = (int)EErrorBuy.GeneralError;
                        break;
                }
            }
            Logger.Warn("ZalreLio Provider Buy Error - Params: " + errorsString);
            return errorCode;
        }

        /// <summary>
        /// The last recognised error decides, because codes with no matching case leave the current
        /// value unchanged. For example, [TAInvalidTradeActionID, unknown] gives
        /// TAInvalidTradeActionID. An empty list gives GeneralError, and nothing is logged here.
        /// </summary>
        private int HandleCancelTradeActionError(IEnumerable<ErrorMessage> errors)
        {
            var errorCode = (int)ECancelTradeActionError.GeneralError;
            foreach (var error in errors)
            {
                switch (error.errorCode)
                {
                    case ErrorCode.NoError:
                        errorCode = (int)ECancelTradeActionError.NoError;
                        break;
                    case ErrorCode.GeneralError:
                        errorCode = (int)ECancelTradeActionError.GeneralError;
                        break;
                    case ErrorCode.AutInvalidSessionID:
                        errorCode = (int)ECancelTradeActionError.AutInvalidSessionID;
                        break;
                    case ErrorCode.TAInvalidTradeActionID:
                        errorCode = (int)ECancelTradeActionError.TAInvalidTradeActionID;
                        break;
                    case ErrorCode.TATradingNotAllowed:
                        errorCode = (int)ECancelTradeActionError.TATradingNotAllowed;
                        break;
                    case ErrorCode.UnExpectedCancellationFee:
                        errorCode = (int)ECancelTradeActionError.UnExpectedCancellationFee;
                        break;
                    case ErrorCode.TradeActionNotCancellable:
                        errorCode = (int)ECancelTradeActionError.TradeActionNotCancellable;
                        break;
                }
            }
            return errorCode;
        }
    }
}
