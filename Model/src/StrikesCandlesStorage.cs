using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Model
{
    /// <summary>
    /// Storage for candles
    /// </summary>
    public class StrikesCandlesStorage
    {
        /// <summary>
        /// Maximum number of candles for every candle width
        /// Candles for certain width should be deleted when new one arrives
        /// after max number is reached
        /// </summary>
        public int CandlesMaxNumber { get; set; }
        /// <summary>
        /// Candles themselves, keyed by candle width,
        /// candles are united in collections
        /// </summary>
        public Dictionary<int, ObservableCollection<Candle>> Candles { get; set; }
        /// <summary>
        /// Candles count by candle width
        /// </summary>
        public Dictionary<int, int> CandlesCount { get; set; }
        /// <summary>
        /// Locking object for single access to code section
        /// </summary>
        private object LockObject { get; set; }

        /// <summary>
        /// Create fully independent copy of given storage
        /// Used in updating widgets after candle size changed, so there won't be simultaneous acces to the
        /// same storage
        /// </summary>
        /// <returns></returns>
        public StrikesCandlesStorage CreateCopy()
        {
            StrikesCandlesStorage retVal;
            // The copy is built under the source's lock so no candle is added or removed while it
            // is being copied.
            lock(this.LockObject)
            {
                retVal = new StrikesCandlesStorage(this.CandlesMaxNumber);
                retVal.Candles = new Dictionary<int, ObservableCollection<Candle>>();
                foreach(int candleWidth in this.Candles.Keys)
                {
                    retVal.Candles[candleWidth] = new ObservableCollection<Candle>();
                    foreach(Candle candle in this.Candles[candleWidth])
                    {
                        // Each candle is copied rather than shared, so edits on one storage never
                        // reach the other.
                        retVal.Candles[candleWidth].Add(new Candle( candle));
                    }
                }
                // Counts are copied as they stand, so a width's count can differ from its
                // collection's size, same as in the source.
                retVal.CandlesCount = new Dictionary<int, int>(this.CandlesCount);
            }
            return retVal;
        }

        /// <summary>
        /// Default ctor
        /// </summary>
        /// <param name="candlesMaxNumber">Maximum number of candles for every candle width</param>
        public StrikesCandlesStorage(int candlesMaxNumber)
        {
            this.CandlesMaxNumber = candlesMaxNumber;
            this.LockObject = new object();
            this.Candles = new Dictionary<int, ObservableCollection<Candle>>();
            this.CandlesCount = new Dictionary<int, int>();
        }


        /// <summary>
        /// Initialize candle widths with their data
        /// (create !empty! timed candles)
        /// </summary>
        /// <param name="candleWidths">List of candle widths</param>
        public void InitCandleWidths(List<Int32> candleWidths)
        {
            // Re-initialising a width replaces its collection and resets its count to 0, dropping
            // any candles it held.
            foreach (int width in candleWidths)
            {
                this.Candles[width] = new ObservableCollection<Candle>();
                this.CandlesCount[width] = 0;
            }
        }

        /// <summary>
        /// Clear candles
        /// </summary>
        public void ClearCandles()
        {
            // Only the candle collections are emptied; CandlesCount keeps its values.
            lock (this.LockObject)
            {
                foreach(ObservableCollection<Candle> candlesInWidth in this.Candles.Values)
                {
                    candlesInWidth.Clear();
                }
            }
        }

        /// <summary>
        /// Add single candle given the current time, strike  and candle width
        /// </summary>
        /// <param name="dtPoint">Current (time) point</param>
        /// <param name="strike">Strike value</param>
        /// <param name="candleWidth">Width of new candle</param>
        /// <param name="incrementCountExceedMax">Increment candles count even if it exceeds maximum number of candles</param>
        /// <returns>Candle added</returns>
        public Candle AddCandle(DateTime dtPoint, Strike strike, int candleWidth, bool incrementCountExceedMax)
        {
            Candle newCandle;
            lock (this.LockObject)
            {
                newCandle = new Candle();
                newCandle.Date = dtPoint;
                // TimePoint is read as DateTime ticks.
                newCandle.Start = new DateTime(strike.TimePoint);
                newCandle.End = newCandle.Start;
                newCandle.High = strike.Value;
                newCandle.Low = strike.Value;
                newCandle.Open = strike.Value;
                newCandle.Close = strike.Value;
                // Volume starts as the strike value, not as a trade count.
                newCandle.Volume = newCandle.Close;

                // Keeps at most CandlesMaxNumber - 1 candles before the add, so the width holds at
                // most CandlesMaxNumber afterwards. With a maximum of 0 or less this loop never
                // ends once the collection is empty.
                while (this.Candles[candleWidth].Count > this.CandlesMaxNumber - 1)
                {
                    // Drops the candle with the earliest Date; among equal dates the first in the
                    // collection goes. Each pass rescans the collection for the minimum.
                    this.Candles[candleWidth].Remove(
                        this.Candles[candleWidth].Where
                        (candle => candle.Date == this.Candles[candleWidth].Min(candle1 => candle1.Date)
                        ).First()
                        ); 
                }                    
                this.Candles[candleWidth].Add(newCandle);

                // Unless the flag is set, the count stops at CandlesMaxNumber - 1. With a maximum
                // of 5, counts go 1, 2, 3, 4 and then stay at 4.
                if (incrementCountExceedMax  || 
                    this.CandlesCount[ candleWidth] + 1 < this.CandlesMaxNumber)
                    this.CandlesCount[candleWidth]++;

            }//end lock
            return newCandle;
        }
    }
}
