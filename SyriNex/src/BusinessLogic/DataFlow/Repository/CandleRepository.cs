/*
 * Groups incoming price strikes into fixed-width candles, kept in insertion order and capped by
 * the base repository. Each Add queues work through the dispatcher. AddStrike then, under
 * LockObject, rounds the strike's time to a CandleWidth-second slot. It either updates the candle
 * with that Date or appends a new one and trims the front. Strike notifications fire after each
 * strike is processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using General.Common;

namespace SyriNex.BusinessLogic.DataFlow.Repository
{
    public class CandleRepository : CappedObservableRepository<Candle>
    {
        public delegate void StrikeAddedHandler(object sender, Strike strike);

        public event StrikeAddedHandler OnStrikeAdded;

        /// <summary>
        /// Candle width in seconds; AddStrike passes it to TimeSpan.FromSeconds, so a value of 60
        /// gives one-minute slots.
        /// </summary>
        public int CandleWidth { get; private set; }

        public object LockObject = new object();

        public CandleRepository(int maxCandles, int candleWidth) : base(maxCandles)
        {
            CandleWidth = candleWidth;
        }

        public void Add(Strike strike)
        {
            DoActionInDispatcherThread(delegate
            {
                AddStrike(strike);
                // OnStrikeAdded fires even for a strike that AddStrike skipped as null or as older
                // than the first candle.
                NotifyStrikeAdded(strike);

            }, false);
        }

        public void Add(IEnumerable<Strike> strikes)
        {
            DoActionInDispatcherThread(delegate
            {
                foreach (var strike in strikes)
                {
                    AddStrike(strike);
                    NotifyStrikeAdded(strike);
                }
                // Trims once more after the batch; AddStrike already trims each time it appends a
                // candle.
                FreeItems();
            }, false);
        }

        protected virtual void NotifyStrikeAdded(Strike strike)
        {
            if (OnStrikeAdded != null)
                OnStrikeAdded(this, strike);
        }

        private void AddStrike(Strike strike)
        {
            // Handlers of the item events raised below run while this lock is held.
            lock (LockObject) 
            {
                if (strike == null)
                {
                    Log.DefaultLogger.LogError("Null strike value on candles update");
                    return;
                }

                // TimePoint is read as ticks; the rounded slot start becomes the candle's Date and
                // the key used to find it.
                var candleStartTime = new DateTime(strike.TimePoint).Round(TimeSpan.FromSeconds(CandleWidth));
                Candle oldestCandle = null;
                if(Items != null && Items.Any())
                    oldestCandle = Items.FirstOrDefault();

                // Strikes whose slot falls before the first candle's Date are dropped, so candles
                // trimmed from the front are never rebuilt.
                if (oldestCandle != null && candleStartTime < oldestCandle.Date)
                    return;

                var actual = Items.FirstOrDefault(x => x.Date == candleStartTime);

                if (actual != null)
                {
                    actual.UpdateCandle(strike);
                    RaiseOnItemUpdated(actual);
                }
                else
                {
                    // A new candle starts with all four prices at the strike value, and with Start
                    // equal to End at the strike's own time.
                    var candle = new Candle()
                    {
                        Date = candleStartTime,
                        Start = new DateTime(strike.TimePoint),
                        High = strike.Value,
                        Low = strike.Value,
                        Open = strike.Value,
                        Close = strike.Value
                    };
                    candle.End = candle.Start;
                    candle.Volume = candle.Close;
                    Items.Add(candle);

                    RaiseOnItemAdded(candle);
                    FreeItems();
                }
            }
        }
    }
}
