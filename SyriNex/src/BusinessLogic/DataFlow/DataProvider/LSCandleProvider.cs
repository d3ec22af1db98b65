/*
 * Streams strike updates for one option instance and turns its initial snapshot into candles. A
 * process-wide count per option instance lets several instances share one provider subscription.
 * The first instance subscribes, then blocks on a monitor until the snapshot event pulses it or
 * the timeout passes, and builds candles from the strikes buffered meanwhile. Later instances only
 * attach the event handler and get an empty list. Once the snapshot has arrived, each strike is
 * forwarded through OnStrikeAdded. StopListening detaches the handler and gives back the
 * instance's share of the count, and the last instance to stop unsubscribes the option instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CA.Framework.Trading;
using General.Common;
using Model;

namespace SyriNex.BusinessLogic.DataFlow.DataProvider
{
    internal class LSCandleProvider
    {
        /// <summary>
        /// Static, so it is shared by every instance. It maps an option instance id to the number
        /// of instances currently holding a share of its subscription.
        /// </summary>
        private static readonly ConcurrentDictionary<int, int> oiSubscrioptinCounts = new ConcurrentDictionary<int, int>();
        /// <summary>
        /// The worker task in GetCandlesAndListen waits on this object, and OnSnapshot pulses it.
        /// </summary>
        private readonly object syncObj = new object();
        // 1 while this instance holds a share of the count, so only its first stop gives it back.
        private int isCounted;
        /// <summary>
        /// Holds strikes that arrive before the snapshot. It is set to null once the candles have
        /// been built from it.
        /// </summary>
        private ConcurrentBag<Strike> snapshotStrikes = new ConcurrentBag<Strike>();

        public delegate void StrikeAddedDelegate(object source, Strike strike);

        public event StrikeAddedDelegate OnStrikeAdded;
        
        /// <summary>
        /// Decides whether an incoming strike is buffered (false) or forwarded through
        /// OnStrikeAdded (true).
        /// </summary>
        public bool SnapshotReceived { get; private set; }
        public IClientUpdaterProviderServices Provider { get; private set; }
        public int OptionInstanceId { get; private set; }
        public int CandleWidth { get; private set; }
        public int TimeoutSeconds { get; private set; }

        public LSCandleProvider(IClientUpdaterProviderServices provider, int optionInstanceId, int candleWidth, int timeoutSeconds)
        {
            Provider = provider;
            OptionInstanceId = optionInstanceId;
            CandleWidth = candleWidth;
            TimeoutSeconds = timeoutSeconds;
        }

        /// <summary>
        /// The tuple holds the candles and a success flag. The result is (null, false) if the
        /// provider refuses the subscription or no snapshot arrives in time, and (empty list, true)
        /// for an instance that is not the first subscriber.
        /// </summary>
        public Task<Tuple<List<Candle>, bool>> GetCandlesAndListen()
        {
            // The count is added or incremented in one atomic step; only the caller that brings it
            // to 1 takes the first-subscriber path.
            isCounted = 1;
            if (oiSubscrioptinCounts.AddOrUpdate(OptionInstanceId, 1, (key, count) => count + 1) == 1)
            {
                return Task.Factory.StartNew(() =>
                {
                    bool locked = false;
                    try
                    {
                        // The lock is taken before subscribing. OnSnapshot needs the same lock to
                        // pulse, so a snapshot cannot be signalled before Wait has started and
                        // released the lock.
                        Monitor.Enter(syncObj, ref locked);

                        //subscribe to candle updates
                        SubscribeEvents();

                        if (!Provider.SubscribeOptionInstance(OptionInstanceId))
                        {
                            //Candles aren't available, we stop listening here
                            StopListening();
                            // StopListening also returns the count share taken above, so a later
                            // caller can again take the first-subscriber path.
                            return Tuple.Create((List<Candle>)null, false);
                        }

                        // Wait releases syncObj, which lets OnSnapshot enter and pulse. It returns
                        // false if TimeoutSeconds pass first.
                        if (!Monitor.Wait(syncObj, TimeSpan.FromSeconds(TimeoutSeconds)))
                        {
                            Log.DefaultLogger.Warn("LS OI Subscribe timed out " + OptionInstanceId);
                            return Tuple.Create((List<Candle>)null, false);
                        }
                    }
                    finally
                    {
                        if (locked)
                            Monitor.Exit(syncObj);
                    }

                    //Here we have received the snapshot and initalize the chart with our candles
                    var candles = CreateCandlesFromStrikes();
                    // OnSnapshot sets SnapshotReceived before pulsing, so later strikes are
                    // forwarded and this buffer is no longer written.
                    snapshotStrikes = null;
                    return Tuple.Create(candles, true);
                    });
            }
            else
            {
                return Task.Factory.StartNew(() =>
                    {
                        // A later subscriber treats the snapshot as already delivered, so every
                        // strike it hears is forwarded at once.
                        SnapshotReceived = true;
                        SubscribeEvents();
                        return Tuple.Create(new List<Candle>(), true);        
                    });

            }
            
        }

        public void StopListening()
        {
            UnsubscribeEvents();
            // Exchange makes the count release happen at most once per GetCandlesAndListen call. A
            // repeat call, or a call on an instance never counted, only detaches the handler.
            if (Interlocked.Exchange(ref isCounted, 0) == 0)
                return;

            int count;
            // This is a compare-and-swap loop: if another thread changes the count between the
            // read and the update, it reads again. For example, with a count of 3, TryUpdate
            // writes 2 only if the value is still 3.
            while (oiSubscrioptinCounts.TryGetValue(OptionInstanceId, out count))
            {
                if (count != 1)
                {
                    if (oiSubscrioptinCounts.TryUpdate(OptionInstanceId, count - 1, count))
                        return;
                }
                else if (((ICollection<KeyValuePair<int, int>>)oiSubscrioptinCounts).Remove(new KeyValuePair<int, int>(OptionInstanceId, count)))
                {
                    // Only the caller whose conditional removal of the pair (id, 1) succeeded gets
                    // here, so the last counted instance to stop unsubscribes the provider exactly
                    // once.
                    Provider.UnsubscribeOptionInstance(OptionInstanceId);
                    return;
                }
            }

        }

        private void SubscribeEvents()
        {
            Provider.UpdateOptionInstanceEvent += ProviderOnUpdateOptionInstanceEvent;
        }

        private void UnsubscribeEvents()
        {
            Provider.UpdateOptionInstanceEvent -= ProviderOnUpdateOptionInstanceEvent;
        }

        /// <summary>
        /// The provider's event fires for every option instance, so updates for other ids are
        /// dropped here.
        /// </summary>
        private void ProviderOnUpdateOptionInstanceEvent(int optionInstanceId, Strike strike, EAction action)
        {
            if (optionInstanceId != OptionInstanceId)
                return;

            switch (action)
            {
                //In case of a snapshot we add the strikes to a cache and send them when we received the snapshot
                case EAction.Add:
                // Add and Update are handled alike, each as one more strike.
                case EAction.Update:
                    OnStrikeAdd(strike);
                    break;
                case EAction.Snapshot:
                    OnSnapshot();
                    break;
            }
        }

        private void OnSnapshot()
        {
            // The flag is set before pulsing, so any strike after the waiting task wakes is
            // forwarded rather than buffered.
            SnapshotReceived = true;

            //We unblock here
            bool locked = false;
            try
            {
                Monitor.Enter(syncObj, ref locked);
                // This wakes the task blocked in Monitor.Wait in GetCandlesAndListen.
                Monitor.PulseAll(syncObj);
            }
            finally
            {
                if (locked)
                    Monitor.Exit(syncObj);
            }
        }

        private void OnStrikeAdd(Strike strike)
        {
            if (!SnapshotReceived)
            {
                snapshotStrikes.Add(strike);
            }
            else
            {
                if (OnStrikeAdded != null)
                    OnStrikeAdded(this, strike);
            }
        }

        /// <summary>
        /// Buckets the buffered strikes into candles of CandleWidth seconds. Strikes whose
        /// TimePoint ticks round to the same start share a candle, and each later one goes through
        /// UpdateCandle.
        /// </summary>
        private List<Candle> CreateCandlesFromStrikes()
        {
            var candles = new List<Candle>();

            foreach (var strike in snapshotStrikes)
            {
                var candleStartTime = CommonServices.Round(new DateTime(strike.TimePoint), TimeSpan.FromSeconds(CandleWidth));
                var candle = candles.FirstOrDefault(x => x.Date == candleStartTime);
                if (candle != null)
                {
                    candle.UpdateCandle(strike);
                }
                else
                {
                    var newCandle = new Candle
                    {
                        Date = candleStartTime,
                        Start = new DateTime(strike.TimePoint),
                        High = strike.Value,
                        Low = strike.Value,
                        Open = strike.Value,
                        Close = strike.Value,
                    };

                    // A new candle begins and ends at its first strike's time, and its Volume is
                    // seeded with the Close value.
                    newCandle.End = newCandle.Start;
                    newCandle.Volume = newCandle.Close;

                    candles.Add(newCandle);
                }
            }

            // A ConcurrentBag enumerates in no defined order, so the candles are sorted by Date
            // here.
            return candles.OrderBy(x => x.Date).ToList();
        }
    }
}
