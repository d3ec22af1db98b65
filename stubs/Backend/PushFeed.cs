// Part of the stand-in trading back end (stubs/Backend). The push server's side of the live feed,
// polled over HTTP by the Lightstreamer stand-in (stubs/Lightstreamer) under push/: a client opens a
// session, subscribes tables by item name with the fields it wants, and asks push/Poll for what
// changed. Each table is in COMMAND mode: its rows are computed from the back end's state at each
// poll and compared by KEY with those the session was last sent, so a row goes out as ADD, then
// UPDATE when one of its values changes, then DELETE when it is gone. A table's first poll sends all
// its rows as the snapshot. The items:
//   tradeboxes              the instances of the OptionBoard                    (QUOTES adapter)
//   ois_{id}                the strike of an instance's asset, at each poll     (QUOTES)
//   soi_{id}, soids_{id}    a ladder instance's levels with their prices        (QUOTES)
//   ta_{traderID}           the trader's trades                                 (TRADES)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SyriNex.Backend
{
    public class PushOpenRequest
    {
        public string AdapterSet { get; set; }
    }

    public class PushSubscribeRequest
    {
        public string Session { get; set; }
        public string Item { get; set; }
        public string DataAdapter { get; set; }
        public string[] Fields { get; set; }
    }

    public class PushTableRequest
    {
        public string Session { get; set; }
        public int Table { get; set; }
    }

    /// <summary>
    /// One table's changes in one poll; Rows hold the values in the order of the subscribed fields.
    /// </summary>
    public class PushUpdate
    {
        public int Table { get; set; }
        public string Item { get; set; }
        public bool Snapshot { get; set; }
        public List<string[]> Rows { get; set; }
    }

    public class PushFeed
    {
        public const string TradesAdapter = "TRADES";
        public const string QuotesAdapter = "QUOTES";
        public const string TradeBoxPage = "tradeboxes";
        public const string TradeActionsGroupPrefix = "ta_";
        public const string TradeBoxFields = "KEY COMMAND STRIKE TICKER ASSET_NAME RETURN_RATE PROTECTION_RATE STATUS ROW OPEN_TIME OPTION_INSTANCE_ID ASSET_ID EXPIRATION_TIME STOP_TIME CALL_TRADERS_CHOICE EXPIRATION_VALUE OPTION_TYPE BOUNDARY_ABOVE BOUNDARY_BELOW GROUP EXPIRATION_TYPE FIXED_DURATION_VALUE PIP_SIZE DURATION_TYPE ASK BID";
        public const string TradeActionsFields = "KEY COMMAND OPTION_INSTANCE_ID ASSET_ID ASSET_NAME STATUS TRADING_STRIKE ADDITIONAL_STRIKE TRADING_TYPE TRADING_TIME EXPIRATION_TIME MONEY_INVESTMENT RETURN_RATE EXPIRATION_TYPE PROTECTION_RATE TRADER_INCOME STRIKE CAN_SELL SELL_PRICE OPTION_DURATION OPTION_CATEGORY SUB_OPTION_INSTANCE_ID MARKET_RATE LOT_AMOUNT LOT_PREMIUM";
        public const string OptionInstanceFields = "KEY COMMAND SLOT TIMESTAMP STRIKE";
        public const string SoiFields = "KEY COMMAND SOI_VALUE CALL_ASK_PRICE CALL_BID_PRICE PUT_ASK_PRICE PUT_BID_PRICE";

        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly TradingDesk desk;
        private readonly object sync = new object();
        private readonly Dictionary<string, Dictionary<int, Table>> sessions = new Dictionary<string, Dictionary<int, Table>>();
        private int nextTable = 1;

        public PushFeed(TradingDesk desk)
        {
            this.desk = desk;
        }

        private class Table
        {
            public string Item;
            public string[] Fields;
            /// <summary>
            /// The values last sent, by key; null until the snapshot has gone out.
            /// </summary>
            public Dictionary<string, string[]> Sent;
        }

        public void AddRoutes(IDictionary<string, Func<Call, object>> routes)
        {
            routes["push/Open"] = Open;
            routes["push/Subscribe"] = Subscribe;
            routes["push/Unsubscribe"] = call => Unsubscribe(call.Read<PushTableRequest>());
            routes["push/Poll"] = call => Poll(call.Query["session"]);
            routes["push/Close"] = call => Close(call.Read<PushTableRequest>().Session);
        }

        private object Open(Call call)
        {
            if (string.IsNullOrEmpty(call.Read<PushOpenRequest>().AdapterSet))
            {
                throw new ArgumentException("No adapter set given");
            }
            lock (sync)
            {
                var session = Guid.NewGuid().ToString("N");
                sessions.Add(session, new Dictionary<int, Table>());
                return session;
            }
        }

        /// <summary>
        /// Adds a table for a known item asked from its own data adapter, with KEY and COMMAND among
        /// its fields; the answer is the table's number.
        /// </summary>
        private object Subscribe(Call call)
        {
            var request = call.Read<PushSubscribeRequest>();
            var fields = request.Fields ?? new string[0];
            if (!fields.Contains("KEY") || !fields.Contains("COMMAND"))
            {
                throw new ArgumentException("A COMMAND table needs the fields KEY and COMMAND");
            }
            string adapter = request.Item != null && request.Item.StartsWith(TradeActionsGroupPrefix, StringComparison.Ordinal) ? TradesAdapter : QuotesAdapter;
            if (request.DataAdapter != adapter)
            {
                throw new ArgumentException(request.Item + " is served by the data adapter " + adapter);
            }
            Rows(request.Item, DateTime.UtcNow);
            lock (sync)
            {
                var table = nextTable++;
                Tables(request.Session).Add(table, new Table { Item = request.Item, Fields = fields });
                return table;
            }
        }

        private object Unsubscribe(PushTableRequest request)
        {
            lock (sync)
            {
                if (!Tables(request.Session).Remove(request.Table))
                {
                    throw new ArgumentException("No table " + request.Table);
                }
            }
            return null;
        }

        private object Close(string session)
        {
            lock (sync)
            {
                sessions.Remove(session ?? string.Empty);
            }
            return null;
        }

        /// <summary>
        /// The changes of each of the session's tables since its last poll.
        /// </summary>
        private object Poll(string session)
        {
            var now = DateTime.UtcNow;
            var updates = new List<PushUpdate>();
            lock (sync)
            {
                foreach (var entry in Tables(session))
                {
                    var table = entry.Value;
                    var rows = Rows(table.Item, now).ToDictionary(r => r["KEY"], r => table.Fields.Select(f => r.ContainsKey(f) ? r[f] : null).ToArray());
                    var update = new PushUpdate { Table = entry.Key, Item = table.Item, Snapshot = table.Sent == null, Rows = new List<string[]>() };
                    var sent = table.Sent ?? new Dictionary<string, string[]>();
                    foreach (var row in rows)
                    {
                        string[] before;
                        if (!sent.TryGetValue(row.Key, out before))
                        {
                            update.Rows.Add(Command(table, row.Value, "ADD"));
                        }
                        else if (!before.SequenceEqual(row.Value))
                        {
                            update.Rows.Add(Command(table, row.Value, "UPDATE"));
                        }
                    }
                    foreach (var gone in sent.Keys.Where(key => !rows.ContainsKey(key)))
                    {
                        var row = new string[table.Fields.Length];
                        row[Array.IndexOf(table.Fields, "KEY")] = gone;
                        update.Rows.Add(Command(table, row, "DELETE"));
                    }
                    table.Sent = rows;
                    if (update.Snapshot || update.Rows.Count > 0)
                    {
                        updates.Add(update);
                    }
                }
            }
            return updates;
        }

        private Dictionary<int, Table> Tables(string session)
        {
            Dictionary<int, Table> tables;
            if (session == null || !sessions.TryGetValue(session, out tables))
            {
                throw new ArgumentException("No push session " + session);
            }
            return tables;
        }

        private static string[] Command(Table table, string[] values, string command)
        {
            var row = (string[])values.Clone();
            row[Array.IndexOf(table.Fields, "COMMAND")] = command;
            return row;
        }

        /// <summary>
        /// The rows of an item at a UTC moment, each by field name; an unknown item throws.
        /// </summary>
        private List<Dictionary<string, string>> Rows(string item, DateTime now)
        {
            int id;
            OfferedOption option;
            if (item == TradeBoxPage)
            {
                return desk.Board.Listed(now).Select(o => TradeBoxRow(o, now)).ToList();
            }
            List<Trade> trades;
            if (Suffix(item, TradeActionsGroupPrefix, out id) && (trades = desk.TradesOf(id)) != null)
            {
                return trades.Select(t => TradeActionRow(t, now)).ToList();
            }
            if (Suffix(item, "ois_", out id) && (option = desk.Board.Find(id)) != null)
            {
                return new List<Dictionary<string, string>>
                {
                    new Dictionary<string, string>
                    {
                        { "KEY", "0" },
                        { "TIMESTAMP", Number((long)(now - Epoch).TotalMilliseconds) },
                        { "STRIKE", Price(CandleSource.PriceAt(option.AssetName, now)) }
                    }
                };
            }
            if ((Suffix(item, "soi_", out id) || Suffix(item, "soids_", out id)) && (option = desk.Board.Find(id)) != null)
            {
                return option.Levels.Select((level, i) => SoiRow(option, i, now)).ToList();
            }
            throw new ArgumentException("Unknown item " + item);
        }

        private static Dictionary<string, string> TradeBoxRow(OfferedOption option, DateTime now)
        {
            // A closed instance keeps its price at expiry.
            string status = option.StatusAt(now);
            double price = CandleSource.PriceAt(option.AssetName, status == "Closed" ? option.ExpirationTime : now);
            var halfSpread = OptionBoard.HalfSpread(price);
            var row = new Dictionary<string, string>
            {
                { "KEY", Number(option.ID) },
                { "STRIKE", Price(price) },
                { "TICKER", option.AssetName },
                { "ASSET_NAME", option.AssetName },
                { "RETURN_RATE", Number(option.ReturnRate) },
                { "PROTECTION_RATE", "0" },
                { "STATUS", status },
                { "ROW", Number(option.AssetID * OptionBoard.OptionTypes.Length + Array.IndexOf(OptionBoard.OptionTypes, option.OptionType)) },
                { "OPEN_TIME", Number(option.OpenTime.Ticks) },
                { "OPTION_INSTANCE_ID", Number(option.ID) },
                { "ASSET_ID", Number(option.AssetID) },
                { "EXPIRATION_TIME", Number(option.ExpirationTime.Ticks) },
                { "STOP_TIME", Number(option.StopTime.Ticks) },
                { "EXPIRATION_VALUE", status == "Closed" ? Price(price) : null },
                { "OPTION_TYPE", option.OptionType },
                { "EXPIRATION_TYPE", "FixedExpiration" },
                { "PIP_SIZE", "0.0001" },
                { "DURATION_TYPE", "Fixed" },
                { "ASK", Price(price + (double)halfSpread) },
                { "BID", Price(price - (double)halfSpread) }
            };
            if (option.OptionType == OptionBoard.Spread)
            {
                row["BOUNDARY_ABOVE"] = row["ASK"];
                row["BOUNDARY_BELOW"] = row["BID"];
            }
            return row;
        }

        /// <summary>
        /// A level's prices per lot of TradingDesk.LotAmount: its chance of ending above (call) or
        /// below (put) the level, asked a fiftieth higher and bid a fiftieth lower, kept within the
        /// lot.
        /// </summary>
        private static Dictionary<string, string> SoiRow(OfferedOption option, int level, DateTime now)
        {
            double lot = TradingDesk.LotAmount;
            double above = OptionBoard.ChanceAbove(option.AssetName, option.Levels[level], option.ExpirationTime, now);
            Func<double, string> perLot = chance => Math.Round(lot * Math.Min(0.99, Math.Max(0.01, chance)), 2).ToString("0.00", CultureInfo.InvariantCulture);
            return new Dictionary<string, string>
            {
                { "KEY", Number(option.SubOptionID(level)) },
                { "SOI_VALUE", option.Levels[level].ToString(CultureInfo.InvariantCulture) },
                { "CALL_ASK_PRICE", perLot(above + 0.02) },
                { "CALL_BID_PRICE", perLot(above - 0.02) },
                { "PUT_ASK_PRICE", perLot(1 - above + 0.02) },
                { "PUT_BID_PRICE", perLot(1 - above - 0.02) }
            };
        }

        /// <summary>
        /// An open trade shows the live price as its STRIKE, what it pays when won as TRADER_INCOME
        /// and its sell price until its instance stops; a closed one its closing price and what it
        /// paid back. A cancelled trade is Closed, paid back less its fee.
        /// </summary>
        private static Dictionary<string, string> TradeActionRow(Trade trade, DateTime now)
        {
            bool open = trade.Status == Model.EMPTradeActionStatus.Opened;
            return new Dictionary<string, string>
            {
                { "KEY", Number(trade.TradeActionID) },
                { "OPTION_INSTANCE_ID", Number(trade.OptionInstanceID) },
                { "ASSET_NAME", trade.AssetName },
                { "STATUS", open ? "Opened" : trade.Status == Model.EMPTradeActionStatus.Sold ? "Sold" : "Closed" },
                { "TRADING_STRIKE", trade.Strike.ToString(CultureInfo.InvariantCulture) },
                { "ADDITIONAL_STRIKE", trade.AdditionalStrike.ToString(CultureInfo.InvariantCulture) },
                { "TRADING_TYPE", Number((int)trade.TradeType) },
                { "TRADING_TIME", Number(trade.TradingTime.Ticks) },
                { "EXPIRATION_TIME", Number(trade.ExpirationTime.Ticks) },
                { "MONEY_INVESTMENT", trade.Amount.ToString(CultureInfo.InvariantCulture) },
                { "RETURN_RATE", Number(trade.ReturnRate) },
                { "EXPIRATION_TYPE", Model.EMPExpirationType.FixedExpiration.ToString() },
                { "PROTECTION_RATE", "0" },
                { "TRADER_INCOME", (open ? trade.Payout : trade.Amount + (trade.TraderIncome ?? 0)).ToString(CultureInfo.InvariantCulture) },
                { "STRIKE", open ? Price(CandleSource.PriceAt(trade.AssetName, now)) : trade.CloseStrike.Value.ToString(CultureInfo.InvariantCulture) },
                { "CAN_SELL", (open && now < trade.StopTime).ToString() },
                { "SELL_PRICE", open ? TradingDesk.SellPrice(trade, now).ToString(CultureInfo.InvariantCulture) : null },
                { "OPTION_DURATION", (trade.ExpirationTime - trade.TradingTime).ToString() },
                { "SUB_OPTION_INSTANCE_ID", trade.SubOptionID == null ? null : Number(trade.SubOptionID.Value) },
                { "MARKET_RATE", trade.MarketRate.ToString(CultureInfo.InvariantCulture) },
                { "LOT_AMOUNT", trade.SubOptionID == null ? null : Number((int)trade.LotAmount) },
                { "LOT_PREMIUM", trade.SubOptionID == null ? null : (trade.Amount / trade.LotAmount).ToString(CultureInfo.InvariantCulture) }
            };
        }

        private static bool Suffix(string item, string prefix, out int id)
        {
            id = 0;
            return item != null && item.StartsWith(prefix, StringComparison.Ordinal) && int.TryParse(item.Substring(prefix.Length), NumberStyles.None, CultureInfo.InvariantCulture, out id);
        }

        private static string Number(long value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static string Price(double value)
        {
            return value.ToString("0.00000", CultureInfo.InvariantCulture);
        }
    }
}
