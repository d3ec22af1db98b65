/*
 * Loads candle history for one option instance and ticker and merges it with a live strike
 * subscription into a candle repository. Start creates the live provider and hooks its strike
 * event before listening starts. Strikes that arrive while history is still loading are parked in
 * a bag. Once history, or the live snapshot if history failed, is in the repository, a
 * lock-guarded flag switches the handler to write directly, and the parked strikes are flushed.
 * Stop unhooks and stops the live provider within the configured timeout.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using CA.Framework.Trading;
using PELDEVIA.ZalteZa.TransientErrorDetectionStrategies;
using Microsoft.Practices.TransientFaultHandling;
using SyriNex.BusinessLogic.DataFlow.Repository;

namespace SyriNex.BusinessLogic.DataFlow.DataProvider
{
    public class CandlesDataProvider : IOIDependendDataProvider<Model.Candle>
    {
        public int OptionInstanceId { get; private set; }
        public string Ticker { get; private set; }
        /// <summary>
        /// Read through the repository, which the constructor requires to be a CandleRepository, so
        /// the cast holds.
        /// </summary>
        public int CandleWidth
        {
            get
            {
                var repository = (CandleRepository) Repository;
                return repository.CandleWidth;
            }
        }
        public int HistoryPageSize { get; private set; }
        public IObservableRepository<Model.Candle> Repository { get; private set; }
        private LSCandleProvider lsCandleProvider;
        private readonly IClientUpdaterProviderServices provider;

        /// <summary>
        /// Filled by LoadHistoryCandles, or replaced by the live snapshot when history fails.
        /// </summary>
        private IEnumerable<Model.Candle> historyCandles = new List<Model.Candle>();
        private bool historySuccess = false;
        private bool isLoaded;
        /// <summary>
        /// Holds strikes only until isLoaded turns true, and is dropped by MergeBuffer.
        /// </summary>
        private ConcurrentBag<Model.Strike> bufferedStrikes = new ConcurrentBag<Model.Strike>();
        private readonly object bufferLock = new object();


        public CandlesDataProvider(IClientUpdaterProviderServices clientUpdaterProvider, CandleRepository repository, int optionInstanceId, string ticker, int historyPageSize)
        {
            provider = clientUpdaterProvider;
            Repository = repository;
            OptionInstanceId = optionInstanceId;
            Ticker = ticker;
            HistoryPageSize = historyPageSize;
        }

        /// <summary>
        /// The task is returned unstarted, so the caller must call Start; nothing subscribes until
        /// then.
        /// </summary>
        public Task GetStartAsync()
        {
            return new Task(() =>
                                {
                                    lsCandleProvider = new LSCandleProvider(provider, OptionInstanceId, CandleWidth, ApplicationContext.Current.Settings.ConfiguredTimeouts);

                                    // Hooked before GetCandlesAndListen so no strike raised during
                                    // history loading is lost; until isLoaded is set, those
                                    // strikes are buffered.
                                    lsCandleProvider.OnStrikeAdded += MpProviderOnStrikeAdded;
                                    var candlesTask = lsCandleProvider.GetCandlesAndListen();

                                    try
                                    {
                                        historyCandles = LoadHistoryCandles();

                                        // Allows two seconds beyond the configured timeout, for
                                        // example 12 s when ConfiguredTimeouts is 10. A faulted
                                        // subscription makes Wait throw, which lands in the catch
                                        // below.
                                        var success = candlesTask.Wait(TimeSpan.FromSeconds(ApplicationContext.Current.Settings.ConfiguredTimeouts + 2));

                                        if (success && !candlesTask.IsFaulted)
                                            success = candlesTask.Result != null && candlesTask.Result.Item2;

                                        if (!success)
                                        {
                                            Log.DefaultLogger.Warn("LS Subscribe for OI timed out: " + OptionInstanceId);

                                            lsCandleProvider.OnStrikeAdded -= MpProviderOnStrikeAdded;
                                            Repository.Initialized(false);
                                            lsCandleProvider.StopListening();
                                            return;
                                        }
                                        if (!historySuccess)
                                        {
                                            Log.DefaultLogger.Warn("History for OI failed: " + OptionInstanceId);
                                            // Falls back to the candles the live subscription
                                            // returned, so the repository is still initialized
                                            // with data.
                                            historyCandles = candlesTask.Result.Item1;
                                        }

                                        Repository.Add(historyCandles);
                                        // Setting the flag under the same lock as the strike
                                        // handler means each strike either lands in the buffer
                                        // before this point or goes straight to the repository
                                        // after it.
                                        lock (bufferLock)
                                        {
                                            isLoaded = true;
                                        }

                                        Repository.Initialized(true);

                                        MergeBuffer();
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.DefaultLogger.Warn("LS Subscribe for OI failed: " + OptionInstanceId, ex);

                                        lsCandleProvider.OnStrikeAdded -= MpProviderOnStrikeAdded;
                                        Repository.Initialized(false);
                                        lsCandleProvider.StopListening();
                                    }

                                });
        }

        /// <summary>
        /// Also returned unstarted; the unsubscribe runs on a separate task so a slow StopListening
        /// cannot block longer than ConfiguredTimeouts seconds. A timed-out Wait returns false and
        /// leaves the work running.
        /// </summary>
        public Task GetStopAsync()
        {
            return new Task(() =>
                                {
                                    var task = Task.Factory.StartNew(() =>
                                        {
                                            if (lsCandleProvider != null)
                                            {
                                                lsCandleProvider.OnStrikeAdded -= MpProviderOnStrikeAdded;
                                                lsCandleProvider.StopListening();
                                            }
                                        });
                                    try
                                    {
                                        task.Wait(TimeSpan.FromSeconds(ApplicationContext.Current.Settings.ConfiguredTimeouts));
                                    }
                                    catch
                                    {
                                        Log.DefaultLogger.LogError("LS Unsubscribe for OI timed out: " + OptionInstanceId);
                                    }
                                });
        }

        private IEnumerable<Model.Candle> LoadHistoryCandles()
        {
            var candles = new List<Model.Candle>();

            // Up to three retries after the first attempt, waiting 2, 3 and 4 seconds, and only
            // for errors the candle history detection strategy deems transient.
            var strategy = new Incremental(3, TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(1));
            var retry =  new RetryPolicy<CandlesHistoryTransientErrorDetectionStrategy>(strategy);

            try
            {
                retry.ExecuteAction(() =>
                    {
                        var candlesProvider = new CandleHistoryProvider(Ticker);

                        candles = candlesProvider.GetCandles(CandleWidth, HistoryPageSize);

                        // Set only when a fetch returns, so a later success after earlier
                        // transient failures still reports true.
                        historySuccess = true;

                        return candles;
                    });
            }
            catch {
                // When all attempts fail, null is returned and historySuccess is false, which
                // makes GetStartAsync use the live snapshot instead.
                candles = null;
                historySuccess = false;
            }

            return candles;
        }
        
        /// <summary>
        /// Called from the live provider; the lock pairs with the isLoaded switch in GetStartAsync.
        /// </summary>
        private void MpProviderOnStrikeAdded(object source, Model.Strike strike)
        {
            lock (bufferLock)
            {
                if (isLoaded)
                {
                    var repository = (CandleRepository)Repository;
                    repository.Add(strike);
                }
                else
                {
                    bufferedStrikes.Add(strike);
                }
            }
        }

        private void MergeBuffer()
        {
            var repository = (CandleRepository)Repository;

            repository.Add(bufferedStrikes.ToList());
            // The handler no longer reaches the buffer once isLoaded is true, so the bag is
            // released.
            bufferedStrikes = null;
        }

        public override int GetHashCode()
        {
            // Hashes the text "id_width", for example 42 and 60 give "42_60", so providers for the
            // same instance and width hash alike.
            return (OptionInstanceId + "_" + CandleWidth).GetHashCode();
        }
    }
}
