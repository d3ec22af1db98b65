// Part of the stand-in trading back end (stubs/Backend). The provider API that the provider client
// (TORDALOR.ZalteZa) posts to under OperatorConfigs[ZalreLioUrl] (here {base}provider/), and the
// marketing GetTrader under {base}marketing/. Requests and replies use the client's own wire types;
// every reply but marketing's is the {data, errors} envelope, with an empty error list on success.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Model.Requests;
using TORDALOR.ZalteZa;
using TORDALOR.ZalteZa.Models;

namespace SyriNex.Backend
{
    public class ProviderApi
    {
        private const string DateMask = "yyyy-MM-ddTHH:mm:ssZ";

        private readonly TradingDesk desk;

        public ProviderApi(TradingDesk desk)
        {
            this.desk = desk;
        }

        public void AddRoutes(IDictionary<string, Func<Call, object>> routes)
        {
            routes["provider/Login"] = Login;
            routes["provider/QuickDemoLogin"] = QuickDemoLogin;
            routes["provider/GetTraderParams"] = call => InSession<GetTraderParamsRequest>(call, (s, r) => Reply(TraderParams(s)));
            routes["provider/GetBalance"] = call => InSession<GetBalanceRequest>(call, (s, r) => Reply(new GetBalanceResponse { balance = s.Account.Balance }));
            routes["provider/Buy"] = call => InSession<BuyRequest>(call, Buy);
            routes["provider/Sell"] = call => InSession<SellRequest>(call, (s, r) => Outcome(desk.Sell(s, r.tradeActionID, r.sellPrice)));
            routes["provider/Logout"] = call => InSession<LogoutRequest>(call, (s, r) => Outcome(desk.Logout(s.SessionID) ? ErrorCode.NoError : ErrorCode.AutInvalidSessionID));
            routes["provider/IsOperatorSiteActive"] = call => Reply(new Model.Responses.GetOperatorSiteStateResponse { isActive = desk.IsOperator(call.Read<GetOperatorSiteStateRequest>().operatorName) });
            routes["provider/CancelTradeAction"] = call => InSession<CancelTradeActionRequest>(call, r => r.sessionID, (s, r) => Outcome(desk.Cancel(s, r.tradeActionID, r.cancellationFee)));
            routes["provider/GetTradeActionCancellationInformation"] = call => InSession<GetTradeActionCancelationInformationRequest>(call, r => r.sessionID, CancellationInformation);
            routes["provider/GetToken"] = call => InSession<GetTokenRequest>(call, r => r.sessionID, (s, r) => Reply(new Model.Responses.GetTokenResponse { token = s.Token }));
            routes["provider/GetReport"] = call => InSession<ReportRequest>(call, GetReport);
            routes["marketing/GetTrader"] = GetTrader;
        }

        private object Login(Call call)
        {
            var request = call.Read<LoginRequest>();
            var session = desk.IsOperator(request.operatorName) ? desk.Login(request.username, request.password) : null;
            return session == null
                ? Failure(ErrorCode.AutAccountInvalidUsernamePassword)
                : Reply(new LoginResponse { sessionID = session.SessionID, traderID = session.Account.TraderID });
        }

        private object QuickDemoLogin(Call call)
        {
            var request = call.Read<QuickDemoLoginRequest>();
            if (!desk.IsOperator(request.operatorName))
            {
                return Failure(ErrorCode.AutAccountInvalidUsernamePassword);
            }
            var session = desk.QuickDemoLogin(request.currency);
            return Reply(new QuickDemoLoginResponse { sessionID = session.SessionID, traderID = session.Account.TraderID, userName = session.Account.UserName });
        }

        private static GetTraderParamsResponse TraderParams(Session session)
        {
            var trader = SwsApi.TraderLogin(session);
            return new GetTraderParamsResponse
            {
                FirstName = trader.TraderFirstName,
                LastName = trader.TraderLastName,
                CurrencyID = trader.CurrencyID,
                CurrencyCode = trader.CurrencyText,
                LotSize = TradingDesk.LotSize,
                MinInvestment = trader.MinInvestmentAmount,
                MaxInvestment = trader.MaxInvestmentAmount,
                PurchaseSliderInterval = trader.InvestmentIntervalAmount,
                OperatorID = TradingDesk.OperatorId
            };
        }

        private object Buy(Session session, BuyRequest request)
        {
            ErrorCode error;
            var trade = desk.Buy(session, request.optionInstanceID, request.subOptionInstanceID == 0 ? (int?)null : request.subOptionInstanceID, (Model.EMPTradeActionType)request.tradeActionType, request.amount, request.strike, request.additionalStrike, request.lotSize, request.lotAmount, out error);
            return trade == null ? Failure(error) : Reply(new Model.BuyResponse { TradeActionID = trade.TradeActionID });
        }

        private object CancellationInformation(Session session, GetTradeActionCancelationInformationRequest request)
        {
            var trade = desk.FindTrade(session, request.tradeActionID);
            if (trade == null)
            {
                return Failure(ErrorCode.TAInvalidTradeActionID);
            }
            return Reply(new Model.Responses.GetTradeActionCancelationInformationResponse
            {
                IsCancellable = TradingDesk.IsCancellable(trade),
                CancellationFee = trade.CancellationFee,
                CancellableUntil = trade.CancellableUntil.ToString(DateMask, CultureInfo.InvariantCulture)
            });
        }

        /// <summary>
        /// The report traderTradeActions: the session trader's trades inside the TradingTime
        /// filters, with the columns asked for.
        /// </summary>
        private object GetReport(Session session, ReportRequest request)
        {
            if (request.reportName != "traderTradeActions")
            {
                return Failure(ErrorCode.RepInvalidReportName);
            }
            var from = DateTime.MinValue;
            var to = DateTime.MaxValue;
            foreach (var filter in (request.filters ?? new ReportFilter[0]).Where(f => f.filterColumn == "TradingTime"))
            {
                // Json.NET may already have read the text as a date.
                var at = filter.filterValue is DateTime
                    ? ((DateTime)filter.filterValue).ToUniversalTime()
                    : DateTime.ParseExact(filter.filterValue.ToString(), DateMask, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
                if (filter.filterOperator == ">=") from = at;
                if (filter.filterOperator == "<=") to = at;
            }
            var known = ReportRow(new Trade());
            var columns = request.columns ?? known.Keys.ToArray();
            if (columns.Any(c => !known.ContainsKey(c)))
            {
                return Failure(ErrorCode.RepUnsupportedColumn);
            }
            var rows = desk.Report(session, from, to).Select(ReportRow).ToList();
            return Reply(new ReportResponse
            {
                reportName = request.reportName,
                sortColumn = request.sortColumn,
                sortDirection = request.sortDirection,
                results = rows.Select(row => columns.ToDictionary(c => c, c => row[c])).ToArray(),
                summary = new Dictionary<string, object>(),
                totalRows = rows.Count
            });
        }

        private static Dictionary<string, object> ReportRow(Trade t)
        {
            return new Dictionary<string, object>
            {
                { "AssetName", t.AssetName },
                { "TradingStrike", t.Strike },
                { "TradeType", (int)t.TradeType },
                { "TradingTime", t.TradingTime },
                { "Status", (int)t.Status },
                { "OptionInstanceExpirationTime", t.ExpirationTime },
                // An open trade closes at its expiry.
                { "CloseTime", t.CloseTime ?? t.ExpirationTime },
                { "AdditionalStrike", t.AdditionalStrike },
                { "ExpirationType", (int)Model.EMPExpirationType.FixedExpiration },
                { "CloseStrike", t.CloseStrike },
                { "MoneyInvestment", t.Amount },
                { "TraderIncome", t.TraderIncome },
                { "TradeActionID", t.TradeActionID },
                { "Lots", t.LotAmount },
                { "LotSize", t.LotSize },
                { "MarketRate", t.MarketRate },
                { "OptionInstanceExpirationValue", t.ExpirationValue },
                { "Duration", (int)(t.ExpirationTime - t.TradingTime).TotalSeconds },
                { "Premium", t.Amount }
            };
        }

        /// <summary>
        /// Marketing GetTrader: a call signed with the marketing key the configs handed out gets
        /// the user's VIP standing.
        /// </summary>
        private object GetTrader(Call call)
        {
            var request = call.Read<MarketingGetTraderRequest>();
            var account = desk.FindAccount(request.userName);
            int code = request.signature != Signature(request.operatorName + request.timestamp + desk.MarketingSecretKey, desk.MarketingSecretKey) ? (int)ErrorCode.ValSignatureValidationFailed
                     : account == null ? (int)ErrorCode.AuNotFound
                     : 0;
            if (code != 0)
            {
                return new MarketingGetTraderResponse { status = "error", timestamp = Now(), errors = new[] { new MarketingGetTraderResponseError { errorCode = code, description = ((ErrorCode)code).ToString() } } };
            }
            var data = new MarketingGetTraderResponseData();
            data.VipStatus = desk.Vip(account, out data.VipPoints, out data.TotalVipPoints, out data.StartPoint, out data.EndPoint);
            data.MembershipPeriod = "30 days";
            return new MarketingGetTraderResponse { status = "ok", timestamp = Now(), errors = new MarketingGetTraderResponseError[0], data = data };
        }

        private static string Signature(string text, string key)
        {
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key)))
            {
                return Uri.EscapeDataString(Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(text))));
            }
        }

        /// <summary>
        /// Runs a call that needs an open session (taken from the request's sessionID); an unknown
        /// or ended session answers AutInvalidSessionID.
        /// </summary>
        private object InSession<T>(Call call, Func<Session, T, object> action) where T : ClientRequestBase
        {
            return InSession(call, r => r.sessionID, action);
        }

        private object InSession<T>(Call call, Func<T, string> sessionID, Func<Session, T, object> action)
        {
            var request = call.Read<T>();
            var session = desk.Find(sessionID(request));
            return session == null ? Failure(ErrorCode.AutInvalidSessionID) : action(session, request);
        }

        private static object Outcome(ErrorCode error)
        {
            return error == ErrorCode.NoError ? Reply<object>(null) : Failure(error);
        }

        private static object Reply<T>(T data) where T : class
        {
            return new GenericResponse<T> { data = data, errors = new ErrorMessage[0], status = "ok", timestamp = Now() };
        }

        private static object Failure(ErrorCode error)
        {
            return new GenericResponse<object> { errors = new[] { new ErrorMessage { errorCode = error, description = error.ToString() } }, status = "error", timestamp = Now() };
        }

        private static string Now()
        {
            return DateTime.UtcNow.ToString(DateMask, CultureInfo.InvariantCulture);
        }
    }
}
