// Part of the stand-in trading back end (stubs/Backend). The state behind both APIs: the accounts
// read from backend.json, the open sessions, and each trader's trade actions with their money. Both
// the SWS API and the provider API call into this one desk, so a buy made through one is seen by the
// other. Faults are reported with the provider's wire error codes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Model;
using Newtonsoft.Json;
using TORDALOR.ZalteZa.Models;

namespace SyriNex.Backend
{
    /// <summary>
    /// The content of backend.json.
    /// </summary>
    public class BackendData
    {
        public string OperatorName { get; set; }
        /// <summary>
        /// Assets on offer; an option instance id picks one of them (id modulo the count).
        /// </summary>
        public List<string> Assets { get; set; }
        public List<Account> Accounts { get; set; }
        /// <summary>
        /// The program's newest version: the configs offer the update to a login from an older
        /// one, and none when this is missing.
        /// </summary>
        public string LatestVersion { get; set; }
        /// <summary>
        /// The configs' DemoPopupInterval for a demo or quick-demo login: the minutes between the
        /// client's go-live invitations (0 sends none).
        /// </summary>
        public int DemoPopupInterval { get; set; }
    }

    public class Account
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public decimal Balance { get; set; }
        public string Currency { get; set; }
        public int CurrencyID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        [JsonIgnore]
        public int TraderID { get; set; }

        [JsonIgnore]
        public List<Trade> Trades { get; } = new List<Trade>();
    }

    public class Session
    {
        public string SessionID { get; set; }
        public Account Account { get; set; }
        public string Token { get; set; }
    }

    /// <summary>
    /// One trade action. TradeType holds the provider's trade action type (the numbers of
    /// EMPTradeActionType).
    /// </summary>
    public class Trade
    {
        public int TradeActionID { get; set; }
        public int OptionInstanceID { get; set; }
        public string AssetName { get; set; }
        public EMPTradeActionType TradeType { get; set; }
        public decimal Amount { get; set; }
        public decimal Strike { get; set; }
        public decimal AdditionalStrike { get; set; }
        public double LotSize { get; set; }
        public decimal LotAmount { get; set; }
        public decimal MarketRate { get; set; }
        public DateTime TradingTime { get; set; }
        public DateTime ExpirationTime { get; set; }
        public EMPTradeActionStatus Status { get; set; }
        public DateTime? CloseTime { get; set; }
        public decimal? CloseStrike { get; set; }
        public decimal? ExpirationValue { get; set; }
        public decimal? TraderIncome { get; set; }
        /// <summary>
        /// What the trade pays back when won: its amount plus the instance's return rate of it, or
        /// for a ladder level the lot size per lot.
        /// </summary>
        public decimal Payout { get; set; }
        public int ReturnRate { get; set; }
        public int? SubOptionID { get; set; }
        /// <summary>
        /// The instance's stop time: the trade may be sold until then.
        /// </summary>
        public DateTime StopTime { get; set; }
        /// <summary>
        /// What the trade's sell price is counted in: its lots for a ladder level, else the whole trade.
        /// </summary>
        public decimal SellLots
        {
            get { return SubOptionID != null ? LotAmount : 1; }
        }

        public DateTime CancellableUntil
        {
            get { return TradingTime.AddSeconds(TradingDesk.CancellableSeconds); }
        }

        public decimal CancellationFee
        {
            get { return Math.Round(Amount * TradingDesk.CancellationFeeRate, 2); }
        }

        public Trade Copy()
        {
            return (Trade)MemberwiseClone();
        }
    }

    public class TradingDesk
    {
        public const int MinInvestment = 5;
        public const int MaxInvestment = 5000;
        public const int InvestmentInterval = 5;
        public const string LotSize = "10,20";
        /// <summary>
        /// The lot a trader is given: the first of LotSize.
        /// </summary>
        public static readonly double LotAmount = double.Parse(LotSize.Split(',')[0], System.Globalization.CultureInfo.InvariantCulture);
        /// <summary>
        /// A won high-low option pays back its amount plus this share of it.
        /// </summary>
        public const decimal PayoutRate = 0.8m;
        public const decimal CancellationFeeRate = 0.1m;
        public const int CancellableSeconds = 60;
        /// <summary>
        /// Options expire on the whole multiples of these minutes.
        /// </summary>
        public const int ExpiryMinutes = 5;
        public const decimal DemoBalance = 10000m;
        public const int OperatorId = 1;
        public const string ProviderVersion = "1.0";

        private readonly object sync = new object();
        private readonly List<Account> accounts;
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private int nextTradeActionID = 1;

        public TradingDesk(string dataFile)
        {
            var data = JsonConvert.DeserializeObject<BackendData>(File.ReadAllText(dataFile));
            OperatorName = data.OperatorName;
            Assets = data.Assets;
            accounts = data.Accounts;
            LatestVersion = data.LatestVersion;
            DemoPopupInterval = data.DemoPopupInterval;
            for (int i = 0; i < accounts.Count; i++)
            {
                accounts[i].TraderID = 1001 + i;
            }
            Started = DateTime.UtcNow;
            Board = new OptionBoard(Assets);
        }

        public string OperatorName { get; }
        public string LatestVersion { get; }
        public int DemoPopupInterval { get; }
        /// <summary>
        /// The keys handed out with the operator configs, new for each run of the stand-in.
        /// </summary>
        public string SecretKey { get; } = Guid.NewGuid().ToString("N");
        public string MarketingSecretKey { get; } = Guid.NewGuid().ToString("N");
        public List<string> Assets { get; }
        public DateTime Started { get; }
        public OptionBoard Board { get; }

        public Account FindAccount(string userName)
        {
            lock (sync)
            {
                return accounts.FirstOrDefault(a => string.Equals(a.UserName, userName, StringComparison.OrdinalIgnoreCase));
            }
        }

        public bool IsOperator(string operatorName)
        {
            return string.Equals(operatorName, OperatorName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A new session for a known user with the right password, else null.
        /// </summary>
        public Session Login(string userName, string password)
        {
            var account = FindAccount(userName);
            return account == null || account.Password != password ? null : Open(account);
        }

        /// <summary>
        /// Opens a session on a new demo account holding DemoBalance in the asked currency (USD
        /// when none is asked).
        /// </summary>
        public Session QuickDemoLogin(string currency)
        {
            lock (sync)
            {
                var account = new Account
                {
                    UserName = "demo" + (accounts.Count + 1),
                    Balance = DemoBalance,
                    Currency = string.IsNullOrEmpty(currency) ? "USD" : currency.ToUpperInvariant(),
                    FirstName = "Demo",
                    LastName = "Trader",
                    TraderID = 1001 + accounts.Count
                };
                account.CurrencyID = account.Currency == "EUR" ? 978 : account.Currency == "GBP" ? 826 : 840;
                accounts.Add(account);
                return Open(account);
            }
        }

        private Session Open(Account account)
        {
            lock (sync)
            {
                var session = new Session { SessionID = Guid.NewGuid().ToString("N"), Account = account, Token = Guid.NewGuid().ToString("N") };
                sessions[session.SessionID] = session;
                return session;
            }
        }

        /// <summary>
        /// The open session with this id, its trades settled up to now; null for an unknown or
        /// ended session.
        /// </summary>
        public Session Find(string sessionID)
        {
            lock (sync)
            {
                Session session;
                if (sessionID == null || !sessions.TryGetValue(sessionID, out session))
                {
                    return null;
                }
                SettleExpired(session.Account);
                return session;
            }
        }

        public bool Logout(string sessionID)
        {
            lock (sync)
            {
                return sessionID != null && sessions.Remove(sessionID);
            }
        }

        /// <summary>
        /// Buys into an option instance the board listed, open for buying; a ladder buy names one of
        /// the instance's levels (subOptionID) and lotAmount lots of lotSize.
        /// </summary>
        public Trade Buy(Session session, int optionInstanceID, int? subOptionID, EMPTradeActionType tradeType, decimal amount, decimal strike, decimal additionalStrike, double lotSize, decimal lotAmount, out ErrorCode error)
        {
            lock (sync)
            {
                // Whole seconds, as the report's time filters are written, so a trade is in a
                // report asked for in the second it was made.
                var now = DateTime.UtcNow;
                now = now.AddTicks(-(now.Ticks % TimeSpan.TicksPerSecond));
                var account = session.Account;
                var option = Board.Find(optionInstanceID);
                int level = subOptionID == null || option == null ? -1 : subOptionID.Value - option.SubOptionID(0);
                error = option == null || tradeType == EMPTradeActionType.Unknown || (subOptionID != null && (level < 0 || level >= option.Levels.Length)) ? ErrorCode.TAInvalidOptionInstance
                      : now >= option.StopTime ? ErrorCode.TATradingNotAllowed
                      : subOptionID != null ? (lotAmount < 1 ? ErrorCode.TAInvestAmountTooLow : ErrorCode.NoError)
                      : amount < MinInvestment ? ErrorCode.TAInvestAmountTooLow
                      : amount > MaxInvestment ? ErrorCode.TAInvestAmountTooHigh
                      : ErrorCode.NoError;
                if (error == ErrorCode.NoError && amount > account.Balance)
                {
                    error = ErrorCode.TANotEnoughMoney;
                }
                if (error != ErrorCode.NoError)
                {
                    return null;
                }

                // A spread's call wins above its upper boundary, its put below the lower one.
                var halfSpread = OptionBoard.HalfSpread((double)strike);
                var trade = new Trade
                {
                    TradeActionID = nextTradeActionID++,
                    OptionInstanceID = optionInstanceID,
                    AssetName = option.AssetName,
                    TradeType = tradeType,
                    Amount = amount,
                    Strike = subOptionID != null ? option.Levels[level]
                           : tradeType == EMPTradeActionType.FixedPayoutCall ? strike + halfSpread
                           : tradeType == EMPTradeActionType.FixedPayoutPut ? strike - halfSpread
                           : strike,
                    AdditionalStrike = additionalStrike,
                    LotSize = lotSize,
                    LotAmount = lotAmount,
                    MarketRate = (decimal)CandleSource.PriceAt(option.AssetName, now),
                    TradingTime = now,
                    ExpirationTime = option.ExpirationTime,
                    StopTime = option.StopTime,
                    ReturnRate = option.ReturnRate,
                    SubOptionID = subOptionID,
                    Payout = subOptionID != null ? (decimal)lotSize * lotAmount : amount * (100 + option.ReturnRate) / 100,
                    Status = EMPTradeActionStatus.Opened
                };
                account.Balance -= amount;
                account.Trades.Add(trade);
                return trade;
            }
        }

        /// <summary>
        /// Sells an open trade back, until its instance stops, for sellPrice per one of its SellLots,
        /// which may not exceed what that share pays when won.
        /// </summary>
        public ErrorCode Sell(Session session, int tradeActionID, decimal sellPrice)
        {
            lock (sync)
            {
                var trade = session.Account.Trades.FirstOrDefault(t => t.TradeActionID == tradeActionID);
                if (trade == null)
                {
                    return ErrorCode.TAInvalidTradeActionID;
                }
                if (trade.Status != EMPTradeActionStatus.Opened || DateTime.UtcNow >= trade.StopTime)
                {
                    return ErrorCode.TATradingNotAllowed;
                }
                if (sellPrice < 0 || sellPrice > trade.Payout / trade.SellLots)
                {
                    return ErrorCode.TASellPriceIsInvalid;
                }
                Close(session.Account, trade, EMPTradeActionStatus.Sold, DateTime.UtcNow, sellPrice * trade.SellLots);
                return ErrorCode.NoError;
            }
        }

        public Trade FindTrade(Session session, int tradeActionID)
        {
            lock (sync)
            {
                return session.Account.Trades.FirstOrDefault(t => t.TradeActionID == tradeActionID);
            }
        }

        public static bool IsCancellable(Trade trade)
        {
            return trade.Status == EMPTradeActionStatus.Opened && DateTime.UtcNow < trade.CancellableUntil;
        }

        /// <summary>
        /// Cancels a trade inside its cancellation window, paying back its amount less the fee the
        /// client was told.
        /// </summary>
        public ErrorCode Cancel(Session session, int tradeActionID, decimal cancellationFee)
        {
            lock (sync)
            {
                var trade = FindTrade(session, tradeActionID);
                if (trade == null)
                {
                    return ErrorCode.TAInvalidTradeActionID;
                }
                if (!IsCancellable(trade))
                {
                    return ErrorCode.TradeActionNotCancellable;
                }
                if (cancellationFee != trade.CancellationFee)
                {
                    return ErrorCode.UnExpectedCancellationFee;
                }
                Close(session.Account, trade, EMPTradeActionStatus.Canceled, DateTime.UtcNow, trade.Amount - trade.CancellationFee);
                return ErrorCode.NoError;
            }
        }

        /// <summary>
        /// Copies of the trades of the trader with this id, settled up to now; null for an unknown
        /// trader.
        /// </summary>
        public List<Trade> TradesOf(int traderID)
        {
            lock (sync)
            {
                var account = accounts.FirstOrDefault(a => a.TraderID == traderID);
                if (account == null)
                {
                    return null;
                }
                SettleExpired(account);
                return account.Trades.Select(t => t.Copy()).ToList();
            }
        }

        /// <summary>
        /// What an open trade is bought back for at utc, per one of its SellLots: nine tenths of that
        /// share of its payout times its chance of being won, by the rules of SettleExpired for ups
        /// and downs.
        /// </summary>
        public static decimal SellPrice(Trade trade, DateTime utc)
        {
            double above = OptionBoard.ChanceAbove(trade.AssetName, trade.Strike, trade.ExpirationTime, utc);
            bool up = trade.TradeType == EMPTradeActionType.Call || trade.TradeType == EMPTradeActionType.FixedPayoutCall || trade.TradeType == EMPTradeActionType.FixedStrikeCall;
            return Math.Round(trade.Payout / trade.SellLots * (decimal)(0.9 * (up ? above : 1 - above)), 2);
        }

        /// <summary>
        /// The session trader's trades made between fromUtc and toUtc, newest first.
        /// </summary>
        public List<Trade> Report(Session session, DateTime fromUtc, DateTime toUtc)
        {
            lock (sync)
            {
                return session.Account.Trades.Where(t => t.TradingTime >= fromUtc && t.TradingTime <= toUtc).OrderByDescending(t => t.TradingTime).ThenByDescending(t => t.TradeActionID).ToList();
            }
        }

        /// <summary>
        /// VIP points are the amounts a trader put into trades that were not cancelled: points
        /// those of the last 30 days, totalPoints those of all time. The status is the tier the
        /// points reach, which spans tierStart to tierEnd.
        /// </summary>
        public string Vip(Account account, out int points, out int totalPoints, out int tierStart, out int tierEnd)
        {
            lock (sync)
            {
                var counted = account.Trades.Where(t => t.Status != EMPTradeActionStatus.Canceled).ToList();
                points = (int)counted.Where(t => t.TradingTime > DateTime.UtcNow.AddDays(-30)).Sum(t => t.Amount);
                totalPoints = (int)counted.Sum(t => t.Amount);
            }
            var tiers = new[] { 0, 1000, 5000, 20000, int.MaxValue };
            var names = new[] { "Bronze", "Silver", "Gold", "Platinum" };
            int tier = 0;
            while (points >= tiers[tier + 1])
            {
                tier++;
            }
            tierStart = tiers[tier];
            tierEnd = tiers[tier + 1];
            return names[tier];
        }

        /// <summary>
        /// Settles the trades whose expiry has passed: a won trade pays back its payout, a lost one
        /// nothing. Ups win above the strike, downs below it, a touch option when the price reached
        /// its strike, a range when it closes between its two strikes.
        /// </summary>
        private void SettleExpired(Account account)
        {
            foreach (var trade in account.Trades.Where(t => t.Status == EMPTradeActionStatus.Opened && t.ExpirationTime <= DateTime.UtcNow))
            {
                var life = CandleSource.CandleOver(trade.AssetName, trade.TradingTime, trade.ExpirationTime.AddSeconds(1));
                var close = (decimal)life.Close;
                bool won;
                switch (trade.TradeType)
                {
                    case EMPTradeActionType.Call:
                    case EMPTradeActionType.FixedPayoutCall:
                    case EMPTradeActionType.FixedStrikeCall:
                        won = close > trade.Strike;
                        break;
                    case EMPTradeActionType.OneTouchAbove:
                        won = (decimal)life.High >= trade.Strike;
                        break;
                    case EMPTradeActionType.OneTouchBelow:
                        won = (decimal)life.Low <= trade.Strike;
                        break;
                    case EMPTradeActionType.Range:
                        won = close >= Math.Min(trade.Strike, trade.AdditionalStrike) && close <= Math.Max(trade.Strike, trade.AdditionalStrike);
                        break;
                    default:
                        won = close < trade.Strike;
                        break;
                }
                trade.ExpirationValue = close;
                Close(account, trade, EMPTradeActionStatus.Closed, trade.ExpirationTime, won ? trade.Payout : 0);
            }
        }

        private static void Close(Account account, Trade trade, EMPTradeActionStatus status, DateTime closeTime, decimal paidBack)
        {
            trade.Status = status;
            trade.CloseTime = closeTime;
            trade.CloseStrike = (decimal)CandleSource.PriceAt(trade.AssetName, closeTime);
            trade.TraderIncome = paidBack - trade.Amount;
            account.Balance += paidBack;
        }
    }
}
