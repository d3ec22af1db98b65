/*
 * Plain data shape for one candle as read from the history server's JSON, later mapped to the
 * application's Candle type.
 */
namespace RALTAFEN.ClientHistoryProvider
{
    using System;

    [Serializable]
    internal class Candlestick
    {
        public DateTime StartTimestampUtc { get; set; }

        public float Open { get; set; }

        public float High { get; set; }

        public float Low { get; set; }

        public float Close { get; set; }

        public DateTime LastTickTime { get; set; }
    }
}
