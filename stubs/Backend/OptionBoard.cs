// Part of the stand-in trading back end (stubs/Backend). The option instances on offer: for each
// asset and each option type, one instance per expiry mark (every TradingDesk.ExpiryMinutes). An
// instance is listed from ListedBefore ahead of its expiry, open for buying until StopBefore ahead
// of it, and listed for ListedAfter past it. It gets its id when the board first lists it, and a buy
// names that id. Prices, and the chance of ending above a strike, come from CandleSource.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyriNex.Backend
{
    /// <summary>
    /// One option instance. OptionType is the feed's name of its type.
    /// </summary>
    public class OfferedOption
    {
        public int ID { get; set; }
        public string AssetName { get; set; }
        public int AssetID { get; set; }
        public string OptionType { get; set; }
        public DateTime OpenTime { get; set; }
        public DateTime StopTime { get; set; }
        public DateTime ExpirationTime { get; set; }
        /// <summary>
        /// Percent of the amount that a won trade pays on top of it.
        /// </summary>
        public int ReturnRate { get; set; }
        /// <summary>
        /// The ladder's strike levels, lowest first, fixed when listed; level i is the sub-option
        /// ID * 10 + i. Empty for the other types.
        /// </summary>
        public decimal[] Levels { get; set; }

        public string StatusAt(DateTime utc)
        {
            return utc < StopTime ? "Opened" : utc < ExpirationTime ? "Stopped" : "Closed";
        }

        public int SubOptionID(int level)
        {
            return ID * 10 + level;
        }
    }

    public class OptionBoard
    {
        public const string HighLow = "ChangingStrike";
        public const string Ladder = "CompositeHighLow";
        public const string Spread = "FixedPayoutHL";
        public static readonly string[] OptionTypes = { HighLow, Ladder, Spread };
        public static readonly TimeSpan ListedBefore = TimeSpan.FromMinutes(15);
        public static readonly TimeSpan StopBefore = TimeSpan.FromMinutes(1);
        public static readonly TimeSpan ListedAfter = TimeSpan.FromSeconds(30);
        /// <summary>
        /// How far one second moves a price, as a share of it, for the chance of ending above a
        /// strike.
        /// </summary>
        private const double Volatility = 0.00005;

        private readonly object sync = new object();
        private readonly List<string> assets;
        private readonly Dictionary<int, OfferedOption> options = new Dictionary<int, OfferedOption>();
        private readonly Dictionary<string, OfferedOption> byMark = new Dictionary<string, OfferedOption>();
        private int nextID = 1;

        public OptionBoard(List<string> assets)
        {
            this.assets = assets;
        }

        /// <summary>
        /// The instances listed at a UTC moment, by expiry, then asset, then type.
        /// </summary>
        public List<OfferedOption> Listed(DateTime utc)
        {
            long step = TimeSpan.TicksPerMinute * TradingDesk.ExpiryMinutes;
            long first = (utc - ListedAfter).Ticks;
            first = first - first % step + step;
            var listed = new List<OfferedOption>();
            lock (sync)
            {
                for (long mark = first; mark <= (utc + ListedBefore).Ticks; mark += step)
                {
                    for (int asset = 0; asset < assets.Count; asset++)
                    {
                        foreach (var type in OptionTypes)
                        {
                            listed.Add(List(assets[asset], asset + 1, type, new DateTime(mark, DateTimeKind.Utc), utc));
                        }
                    }
                }
            }
            return listed;
        }

        /// <summary>
        /// The instance the board listed under this id, else null.
        /// </summary>
        public OfferedOption Find(int optionInstanceID)
        {
            lock (sync)
            {
                OfferedOption option;
                return options.TryGetValue(optionInstanceID, out option) ? option : null;
            }
        }

        /// <summary>
        /// The spread type's distance from the price to each boundary.
        /// </summary>
        public static decimal HalfSpread(double price)
        {
            return (decimal)Math.Round(price * 0.0002, 5);
        }

        /// <summary>
        /// The chance that the asset's price at expiry lies above the strike, seen at utc.
        /// </summary>
        public static double ChanceAbove(string assetName, decimal strike, DateTime expiry, DateTime utc)
        {
            double price = CandleSource.PriceAt(assetName, utc);
            double spread = price * Volatility * Math.Sqrt(Math.Max(1, (expiry - utc).TotalSeconds));
            return 1 / (1 + Math.Exp(-1.7 * (price - (double)strike) / spread));
        }

        private OfferedOption List(string asset, int assetID, string type, DateTime expiry, DateTime utc)
        {
            string mark = asset + "|" + type + "|" + expiry.Ticks;
            OfferedOption option;
            if (!byMark.TryGetValue(mark, out option))
            {
                option = new OfferedOption
                {
                    ID = nextID++,
                    AssetName = asset,
                    AssetID = assetID,
                    OptionType = type,
                    OpenTime = expiry - ListedBefore,
                    StopTime = expiry - StopBefore,
                    ExpirationTime = expiry,
                    ReturnRate = type == Spread ? 90 : (int)(TradingDesk.PayoutRate * 100),
                    Levels = type == Ladder ? LevelsAround(CandleSource.PriceAt(asset, utc)) : new decimal[0]
                };
                byMark.Add(mark, option);
                options.Add(option.ID, option);
            }
            return option;
        }

        /// <summary>
        /// Five levels a thousandth of the price apart, centred on the price.
        /// </summary>
        private static decimal[] LevelsAround(double price)
        {
            double step = Math.Round(price * 0.001, 4);
            return Enumerable.Range(-2, 5).Select(i => (decimal)Math.Round(price + i * step, 4)).ToArray();
        }
    }
}
