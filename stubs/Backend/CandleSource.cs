// Part of the stand-in trading back end (stubs/Backend). The one place where prices and candles are
// computed: a price for any asset at any second (a fixed mix of waves seeded by the asset's name, so
// every caller sees the same market), and candles of any width built from it. Candle history, trade
// settlement and later the signal feed all read prices from here.
using System;
using System.Collections.Generic;

namespace SyriNex.Backend
{
    /// <summary>
    /// One candle as the history client reads it. [Serializable] like the client's own type, so
    /// Json.NET writes it under the same backing-field names the client binds to.
    /// </summary>
    [Serializable]
    public class Candlestick
    {
        public DateTime StartTimestampUtc { get; set; }
        public float Open { get; set; }
        public float High { get; set; }
        public float Low { get; set; }
        public float Close { get; set; }
        public DateTime LastTickTime { get; set; }
    }

    public static class CandleSource
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Samples taken inside one candle for its high and low; wider candles are sampled coarser.
        /// </summary>
        private const int SamplesPerCandle = 120;

        /// <summary>
        /// The asset's price at a UTC moment, to five decimals.
        /// </summary>
        public static double PriceAt(string assetName, DateTime utc)
        {
            uint seed = Seed(assetName);
            double basePrice = 0.5 + seed % 2000 / 100.0;
            double t = (utc - Epoch).TotalSeconds;
            double wave = 0.004 * Math.Sin(2 * Math.PI * t / 14400 + seed % 7)
                        + 0.002 * Math.Sin(2 * Math.PI * t / 3600 + seed % 11)
                        + 0.001 * Math.Sin(2 * Math.PI * t / 300 + seed % 13)
                        + 0.0004 * Math.Sin(2 * Math.PI * t / 37 + seed % 17);
            return Math.Round(basePrice * (1 + wave), 5);
        }

        /// <summary>
        /// Candles of widthSeconds for the asset covering startUtc..endUtc: the first starts at the
        /// width boundary at or before startUtc, the last holds the moment just before endUtc, and
        /// earlier candles are added in front when fewer than minCount would result. A candle still
        /// open at endUtc ends there.
        /// </summary>
        public static List<Candlestick> Compute(string assetName, int widthSeconds, DateTime startUtc, DateTime endUtc, int minCount)
        {
            long width = TimeSpan.TicksPerSecond * widthSeconds;
            long first = startUtc.Ticks - startUtc.Ticks % width;
            long last = (endUtc.Ticks - 1) - (endUtc.Ticks - 1) % width;
            long count = Math.Max(last < first ? 0 : (last - first) / width + 1, minCount);
            first = last - (count - 1) * width;

            var candles = new List<Candlestick>();
            for (long start = first; start <= last; start += width)
            {
                candles.Add(CandleOver(assetName, new DateTime(start, DateTimeKind.Utc), new DateTime(Math.Min(start + width, endUtc.Ticks), DateTimeKind.Utc)));
            }
            return candles;
        }

        /// <summary>
        /// One candle over [fromUtc, toUtc): open at fromUtc, close at the last whole second before
        /// toUtc, high and low over evenly spaced samples between them.
        /// </summary>
        public static Candlestick CandleOver(string assetName, DateTime fromUtc, DateTime toUtc)
        {
            DateTime lastTick = toUtc.AddSeconds(-1) > fromUtc ? toUtc.AddSeconds(-1) : fromUtc;
            double step = Math.Max(1, Math.Floor((lastTick - fromUtc).TotalSeconds / SamplesPerCandle));
            double open = PriceAt(assetName, fromUtc), close = PriceAt(assetName, lastTick);
            double high = Math.Max(open, close), low = Math.Min(open, close);
            for (DateTime at = fromUtc.AddSeconds(step); at < lastTick; at = at.AddSeconds(step))
            {
                double price = PriceAt(assetName, at);
                high = Math.Max(high, price);
                low = Math.Min(low, price);
            }
            return new Candlestick
            {
                StartTimestampUtc = fromUtc,
                LastTickTime = lastTick,
                Open = (float)open,
                High = (float)high,
                Low = (float)low,
                Close = (float)close
            };
        }

        /// <summary>
        /// FNV-1a over the upper-cased name, so the same asset always gets the same market
        /// whichever runtime computes it.
        /// </summary>
        private static uint Seed(string assetName)
        {
            uint hash = 2166136261;
            foreach (char c in (assetName ?? string.Empty).ToUpperInvariant())
            {
                hash = (hash ^ c) * 16777619;
            }
            return hash;
        }
    }
}
