// Part of the stand-in trading back end (stubs/Backend). The SWS API that the desktop client's
// SWSConnector posts to under its ServerUrl (and AppUpdaterService's update acceptance): each call
// takes and answers the Model types the client sends and reads. User/GetOperatorConfigs hands out
// configs that send the client to the provider API, candle history and clock of this same stand-in,
// and to its go-live page (GoLive) and update file (Updates/...). The login window's sign-up button
// opens its sign-up page (SignUp).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Model;
using Model.Requests;
using Model.Responses;
using TORDALOR.ZalteZa;
using ErrorCode = TORDALOR.ZalteZa.Models.ErrorCode;

namespace SyriNex.Backend
{
    public class SwsApi
    {
        public const string SignalProviderName = "SyriNex Signals";
        public const int SignalSubscriptionDays = 30;
        /// <summary>
        /// The installer of backend.json's LatestVersion, served from the stand-in's own folder.
        /// </summary>
        public const string UpdateFile = "SyriNexSetup.msi";

        private readonly TradingDesk desk;

        public SwsApi(TradingDesk desk)
        {
            this.desk = desk;
        }

        /// <summary>
        /// The signal provider the configs name, the same id on every run.
        /// </summary>
        public static Guid SignalProviderId
        {
            get { return NameGuid("signal-provider:" + SignalProviderName); }
        }

        public void AddRoutes(IDictionary<string, Func<Call, object>> routes)
        {
            routes["User/Login"] = Login;
            routes["User/GetOperatorConfigs"] = GetOperatorConfigs;
            routes["User/SendUserReportedIssue"] = SendUserReportedIssue;
            routes["User/Logout"] = Logout;
            routes["User/GetBalance"] = GetBalance;
            routes["User/GetMarketingInfo"] = GetMarketingInfo;
            routes["Trade/Buy"] = Buy;
            routes["Trade/Sell"] = Sell;
            routes["Report/GetReport"] = GetReport;
            routes["IsOperatorSiteActive"] = call => new GetOperatorSiteStateResponse { isActive = desk.IsOperator(call.Read<GetOperatorSiteStateRequest>().operatorName) };
            routes["Signals/GetUserSignalSubscriptions"] = GetUserSignalSubscriptions;
            routes["UpdateSuggestion/AcceptUpdateSuggestion"] = AcceptUpdateSuggestion;
            routes["Updates/" + UpdateFile] = call => new Content("application/octet-stream", File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UpdateFile)));
            routes["GoLive"] = call => Page("Go live", "Choose Live in the login window and log in with your account.");
            routes["SignUp"] = call => Page("Sign up", "Accounts are those of backend.json. Log in with one, or start a quick demo from the login window for a new demo account.");
        }

        /// <summary>
        /// A plain page titled "title with" the operator, holding one paragraph of text.
        /// </summary>
        private Content Page(string title, string text)
        {
            return new Content("text/html; charset=utf-8", Encoding.UTF8.GetBytes(
                "<html><head><title>" + title + "</title></head><body><h1>" + title + " with " + desk.OperatorName + "</h1><p>" + text + "</p></body></html>"));
        }

        /// <summary>
        /// The trader's part of a login reply, shared with the provider API's trader parameters.
        /// </summary>
        public static LoginResponse TraderLogin(Session session)
        {
            var account = session.Account;
            return new LoginResponse(session.SessionID, account.TraderID.ToString())
            {
                TraderFirstName = account.FirstName,
                TraderLastName = account.LastName,
                CurrencyID = account.CurrencyID,
                CurrencyText = account.Currency,
                LotAmount = TradingDesk.LotAmount,
                MinInvestmentAmount = TradingDesk.MinInvestment,
                MaxInvestmentAmount = TradingDesk.MaxInvestment,
                InvestmentIntervalAmount = TradingDesk.InvestmentInterval
            };
        }

        private object Login(Call call)
        {
            var login = call.Read<LoginData>();
            var session = desk.Login(login.Username, login.Password);
            return session == null ? new LoginResponse((int)EErrorLogin.AccountNotFound, "Invalid user name or password") : TraderLogin(session);
        }

        /// <summary>
        /// The operator's configuration: the client talks to the provider itself (provider mode
        /// Client), and every address in it is this stand-in's, as the call reached it.
        /// </summary>
        private object GetOperatorConfigs(Call call)
        {
            var login = call.Read<LoginData>();
            var url = call.BaseUrl;
            return WithOffers(login, url, new LoginResponse(0, string.Empty)
            {
                ProviderId = login.ProviderID ?? Guid.Empty,
                OperatorExternalId = TradingDesk.OperatorId,
                ProviderMode = EProviderMode.Client,
                MarketingAPIUrl = url + "marketing/",
                RssUrl = url + "News/Rss",
                GetBalanceIntervalSeconds = 10,
                // The provider's connector answers no marketing calls, so the client asks none.
                GetVipIntervalSeconds = 0,
                DefaultAssetsGraphLocations = new[] { EWindowViewMode.LeftUpper, EWindowViewMode.RightUpper, EWindowViewMode.LeftLower, EWindowViewMode.RightLower }
                    .Select((location, i) => new AssetsGraphLocation(desk.Assets[i % desk.Assets.Count], location)).ToList(),
                ProviderConfigurationData = new ZalreLioConfigurationData
                {
                    Timeouts = 10,
                    IsCandlesHistoryFetchEnabled = true,
                    CandlesHistoryServerUrl = url,
                    // Six widths, ascending, as the chart's duration bands expect; the last letter
                    // of each label is the unit's language resource key.
                    CandleWidths = new Dictionary<int, string> { { 5, "5S" }, { 60, "1M" }, { 300, "5M" }, { 900, "15M" }, { 3600, "1H" }, { 14400, "4H" } },
                    DefaultCandleWidth = 60,
                    NumberOfCandlesOnGraph = 100,
                    // The trade box tabs and categories the main window offers.
                    OptionTabsList = new[] { "HL", "OD", "RANGE", "OT", "SPREAD", "SpreadOD" },
                    MpOptionCategoriesList = new[] { "All", "Favorite", "Indices" },
                    Languages = new[] { "en-GB" },
                    MaxReconnectionAttempts = 3,
                    MaxTableSubscribesAttempts = 3,
                    DelayBetweenReconnectionsMillis = 1000,
                    ZalreLioLightStreamerUrl = url,
                    // The live feed of this stand-in (PushFeed), in the field order PELDEVIA.ZalteZa reads.
                    ZalreLioLightStreamerAdapter = PushFeed.TradesAdapter,
                    ZalreLioLightStreamerQuotesAdapter = PushFeed.QuotesAdapter,
                    ZalreLioTradeBoxPages = new Dictionary<string, string> { { PushFeed.TradeBoxPage, ETradeBoxCategory.All.ToString() } },
                    ZalreLioTradeBoxFields = PushFeed.TradeBoxFields,
                    ZalreLioTradeActionsFields = PushFeed.TradeActionsFields,
                    ZalreLioTradeActionsGroupPrefix = PushFeed.TradeActionsGroupPrefix,
                    ZalreLioOptionInstanceSchema = PushFeed.OptionInstanceFields,
                    ZalreLioSoiSchema = PushFeed.SoiFields,
                    ZalreLioSoiDSSchema = PushFeed.SoiFields,
                    UseMultiOptionMode = true
                },
                HistoryPageSize = 100,
                PluginsConfiguration = new List<PluginData>(),
                SignalProviders = new List<SignalProviderInfo>
                {
                    new SignalProviderInfo
                    {
                        Id = SignalProviderId,
                        Name = SignalProviderName,
                        Subscriptions = new List<SignalSubscriptionInfo> { new SignalSubscriptionInfo { Name = SignalSubscriptionDays + " days", Days = SignalSubscriptionDays } }
                    }
                },
                SignalSubscriptionExpirationDays = 3,
                OperatorConfigs = new Dictionary<int, string>
                {
                    { (int)EOperatorConfigKeys.ZalreLioUrl, url + "provider/" },
                    { (int)EOperatorConfigKeys.OperatorName, desk.OperatorName },
                    { (int)EOperatorConfigKeys.ZalreLioSecretKey, desk.SecretKey },
                    { (int)EOperatorConfigKeys.ZalreLioVersion, TradingDesk.ProviderVersion },
                    { (int)EOperatorConfigKeys.ZalreLioOperatorId, TradingDesk.OperatorId.ToString() },
                    { (int)EOperatorConfigKeys.ZalreLioMarketingApiUrl, url + "marketing/" },
                    { (int)EOperatorConfigKeys.ZalreLioMarketingSecretKey, desk.MarketingSecretKey },
                    { (int)EOperatorConfigKeys.ZalreLioQuickDemoLoginCurrency, "USD" }
                },
                TimeSyncURL = url + "time"
            });
        }

        /// <summary>
        /// The offers in the configs: a demo or quick-demo login (any DemoMode but None) gets the
        /// go-live invitation's interval and page; a client older than backend.json's
        /// LatestVersion gets the update.
        /// </summary>
        private LoginResponse WithOffers(LoginData login, string url, LoginResponse configs)
        {
            if (login.DemoMode != DemoMode.None)
            {
                configs.ProviderConfigurationData.DemoPopupInterval = desk.DemoPopupInterval;
                configs.ProviderConfigurationData.GoLiveUrl = url + "GoLive";
            }
            Version latest, current;
            if (Version.TryParse(desk.LatestVersion, out latest) && Version.TryParse(login.AppVersion, out current) && latest > current)
            {
                configs.UpdateInfo = new ApplicationUpdateInfo { LatestVersion = desk.LatestVersion, UpdateFileUrl = url + "Updates/" + UpdateFile };
            }
            return configs;
        }

        private object SendUserReportedIssue(Call call)
        {
            var request = call.Read<SendUserReportedIssueRequest>();
            Console.WriteLine("Issue reported by {0} ({1}) with {2} file(s)", request.userName, request.operatorName, request.files == null ? 0 : request.files.Count);
            return new SendUserReportedIssueResponse { succes = true };
        }

        private object Logout(Call call)
        {
            return desk.Logout(call.Read<UserIdentification>().SessionID) ? LogoutResponse.Success : new LogoutResponse(-1, "Invalid session");
        }

        private object GetBalance(Call call)
        {
            var session = desk.Find(call.Read<UserIdentification>().SessionID);
            return session == null ? new GetBalanceResponse(-1, -1, -1, "Invalid session") : new GetBalanceResponse(session.Account.Balance, 0);
        }

        private object GetMarketingInfo(Call call)
        {
            var account = desk.FindAccount(call.Read<MarketingRequest>().Username);
            if (account == null)
            {
                return MarketingResponse.GeneralError;
            }
            int points, totalPoints, tierStart, tierEnd;
            var status = desk.Vip(account, out points, out totalPoints, out tierStart, out tierEnd);
            return new MarketingResponse { VipStatus = status, VipPoints = points, VipTotalPoints = totalPoints };
        }

        private object Buy(Call call)
        {
            var buy = call.Read<BuyProperties>();
            var session = desk.Find(buy.User?.SessionID);
            if (session == null)
            {
                return new BuyResponse((int)EErrorBuy.AutInvalidSessionID, "Invalid session");
            }
            ErrorCode error;
            var trade = desk.Buy(session, buy.OptionID, buy.SuboptionId, TradeTypeOf(buy), buy.Amount, buy.Strike, buy.AdditionalStrike, buy.LotSize, buy.LotAmount ?? 0, out error);
            return trade == null ? new BuyResponse(BuyError(error), error.ToString()) : new BuyResponse { TradeActionID = trade.TradeActionID };
        }

        private object Sell(Call call)
        {
            var sell = call.Read<SellProperties>();
            var session = desk.Find(sell.User?.SessionID);
            var error = session == null ? ErrorCode.AutInvalidSessionID : desk.Sell(session, sell.TradeActionID, (decimal)sell.SellPrice);
            return error == ErrorCode.NoError ? new SellResponse() : new SellResponse(BuyError(error), error.ToString());
        }

        private object GetReport(Call call)
        {
            var report = call.Read<ReportProperties>();
            var session = desk.Find(report.User?.SessionID);
            if (session == null)
            {
                return new GetReportResponse(-1, "Invalid session");
            }
            var trades = desk.Report(session, report.FromDate?.ToUniversalTime() ?? DateTime.UtcNow.AddDays(-7), report.ToDate?.ToUniversalTime() ?? DateTime.UtcNow);
            return new GetReportResponse
            {
                Rows = trades.Select(t => new ReportRow
                {
                    TradeActionID = t.TradeActionID.ToString(),
                    AssetName = t.AssetName,
                    LotSize = t.LotSize.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    LotAmount = t.LotAmount.ToString(System.Globalization.CultureInfo.InvariantCulture),
                    Premium = (double)t.Amount,
                    TradingStrike = t.Strike,
                    AdditionalStrike = t.AdditionalStrike,
                    TradeType = t.TradeType,
                    TradingTime = t.TradingTime,
                    Status = t.Status,
                    ExpirationType = EMPExpirationType.FixedExpiration,
                    OptionInstanceExpirationTime = t.ExpirationTime,
                    CloseTime = t.CloseTime ?? t.ExpirationTime,
                    CloseStrike = t.CloseStrike,
                    MoneyInvestment = t.Amount,
                    TraderIncome = t.TraderIncome,
                    MarketRate = t.MarketRate,
                    OptionInstanceExpirationValue = t.ExpirationValue ?? 0,
                    Duration = t.ExpirationTime - t.TradingTime
                }).ToArray()
            };
        }

        /// <summary>
        /// Every known user holds one subscription to the stand-in's signal provider, running
        /// SignalSubscriptionDays from the stand-in's start; SubscriptionToGet narrows the answer
        /// to that one subscription.
        /// </summary>
        private object GetUserSignalSubscriptions(Call call)
        {
            var request = call.Read<GetSignalSubscriptionRequest>();
            var account = desk.FindAccount(request.UserName);
            var subscriptions = new List<UserSignalSubscriptionData>();
            if (account != null)
            {
                subscriptions.Add(new UserSignalSubscriptionData
                {
                    UserName = account.UserName,
                    SubscriptionId = NameGuid("subscription:" + account.UserName),
                    ProviderId = request.ProviderID,
                    CreationDate = desk.Started,
                    ExpirationDate = desk.Started.AddDays(SignalSubscriptionDays),
                    SignalProvider = new SignalProviderData
                    {
                        Id = SignalProviderId,
                        Name = SignalProviderName,
                        // The client's provider of this feed (stubs/SignalFeed) and where it asks.
                        Configs = new Dictionary<string, string> { { "ProviderType", "SignalFeed.BackendSignalProvider, SignalFeed" }, { "Url", call.BaseUrl + "Signals/Get" } },
                        Maps = new Dictionary<string, string>()
                    }
                });
            }
            return new SignalSubscriptionResponse { Subscriptions = subscriptions.Where(s => request.SubscriptionToGet == null || s.SubscriptionId == request.SubscriptionToGet).ToList() };
        }

        /// <summary>
        /// POST UpdateSuggestion/AcceptUpdateSuggestion?operatorId=&amp;productId= with no body;
        /// answered with an empty 200.
        /// </summary>
        private object AcceptUpdateSuggestion(Call call)
        {
            Console.WriteLine("Update suggestion accepted for operator {0}, product {1}", call.Query["operatorId"], call.Query["productId"]);
            return null;
        }

        /// <summary>
        /// The trade action type of a buy, by the same rules the provider's client uses: a
        /// sub-option is a fixed-strike trade, otherwise the option type and direction decide.
        /// </summary>
        private static EMPTradeActionType TradeTypeOf(BuyProperties buy)
        {
            bool up = buy.InvestType == EInvestType.Up;
            if (buy.SuboptionId != null)
            {
                return up ? EMPTradeActionType.FixedStrikeCall : EMPTradeActionType.FixedStrikePut;
            }
            switch ((EMPOptionType)buy.OptionType)
            {
                case EMPOptionType.Regular: return up ? EMPTradeActionType.Call : EMPTradeActionType.Put;
                case EMPOptionType.Multiple: return up ? EMPTradeActionType.OneTouchAbove : EMPTradeActionType.OneTouchBelow;
                case EMPOptionType.Perpetual: return EMPTradeActionType.Range;
                case EMPOptionType.Life: return up ? EMPTradeActionType.FixedPayoutCall : EMPTradeActionType.FixedPayoutPut;
                default: return EMPTradeActionType.Unknown;
            }
        }

        private static int BuyError(ErrorCode error)
        {
            switch (error)
            {
                case ErrorCode.AutInvalidSessionID: return (int)EErrorBuy.AutInvalidSessionID;
                case ErrorCode.TAInvalidOptionInstance: return (int)EErrorBuy.InvalidOptionInstance;
                case ErrorCode.TAInvestAmountTooLow: return (int)EErrorBuy.InvestAmountTooLow;
                case ErrorCode.TAInvestAmountTooHigh: return (int)EErrorBuy.InvestAmountTooHigh;
                case ErrorCode.TANotEnoughMoney: return (int)EErrorBuy.NotEnoughMoney;
                case ErrorCode.TAInvalidTradeActionID: return (int)EErrorBuy.InvalidTradeActionID;
                case ErrorCode.TATradingNotAllowed: return (int)EErrorBuy.TradingNotAllowed;
                default: return (int)EErrorBuy.GeneralError;
            }
        }

        /// <summary>
        /// A Guid fixed by a name, so ids stay the same from run to run.
        /// </summary>
        public static Guid NameGuid(string name)
        {
            using (var md5 = MD5.Create())
            {
                return new Guid(md5.ComputeHash(Encoding.UTF8.GetBytes(name)));
            }
        }
    }
}
