// Stand-in for the outside signal feed of the provider "SyriNex Signals": while started, it asks the
// stand-in back end (stubs/Backend) every few seconds for the trend signals issued since the newest
// one it has passed on, and hands them to its observers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using CA.Framework.Signals;
using Model;
using Newtonsoft.Json;

namespace SignalFeed
{
    /// <summary>
    /// Configs: "Url", the back end's Signals/Get address (required), and "PollSeconds", the pause
    /// between asks (5 when not given). Expiration times are handed on in local time.
    /// </summary>
    public sealed class BackendSignalProvider : ISignalProvider
    {
        private readonly object sync = new object();
        private readonly object polling = new object();
        private readonly List<ISignalProviderObserver> observers = new List<ISignalProviderObserver>();
        private readonly HttpClient client = new HttpClient();
        private Timer timer;
        private string url;
        private TimeSpan interval;
        private long sinceTicks;

        public Guid ProviderId { get; private set; }
        public Guid SubscriptionId { get; private set; }

        public bool IsStarted
        {
            get { return timer != null; }
        }

        public void Initialize(SignalProviderInitData data)
        {
            url = data.GetConfig("Url");
            interval = TimeSpan.FromSeconds(data.GetConfigOrDefault("PollSeconds", 5));
            ProviderId = data.Id;
            SubscriptionId = data.SubscriptionId;
        }

        /// <summary>
        /// The first ask follows at once; the first ask of all gets the signals still running.
        /// </summary>
        public void Start()
        {
            lock (sync)
            {
                if (timer == null)
                {
                    timer = new Timer(Poll, null, TimeSpan.Zero, interval);
                }
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        public void AttachObserver(ISignalProviderObserver observer)
        {
            lock (observers)
            {
                if (!observers.Contains(observer))
                {
                    observers.Add(observer);
                }
            }
        }

        public void DetachObserver(ISignalProviderObserver observer)
        {
            lock (observers)
            {
                observers.Remove(observer);
            }
        }

        public void NotifyObservers(IEnumerable<TrendSignal> signals)
        {
            foreach (var observer in Observers())
            {
                observer.NotifyNewSignalsReceived(signals, this);
            }
        }

        public void NotifyObservers(string message, Exception exception)
        {
            foreach (var observer in Observers())
            {
                observer.NotifyErrorOccured(message, exception);
            }
        }

        private List<ISignalProviderObserver> Observers()
        {
            lock (observers)
            {
                return observers.ToList();
            }
        }

        /// <summary>
        /// One ask at a time: a tick that finds the last one still running is passed over.
        /// </summary>
        private void Poll(object state)
        {
            if (!Monitor.TryEnter(polling))
            {
                return;
            }
            try
            {
                var signals = JsonConvert.DeserializeObject<List<TrendSignal>>(client.GetStringAsync(url + "?since=" + sinceTicks).Result);
                if (signals.Count > 0 && IsStarted)
                {
                    // A signal is issued its length before it expires.
                    sinceTicks = signals.Max(signal => signal.ExpirationTime.ToUniversalTime().AddSeconds(-signal.SignalLength).Ticks);
                    signals.ForEach(signal => signal.ExpirationTime = signal.ExpirationTime.ToLocalTime());
                    NotifyObservers(signals);
                }
            }
            catch (Exception e)
            {
                NotifyObservers("Failed to get the signals from " + url, e);
            }
            finally
            {
                Monitor.Exit(polling);
            }
        }
    }
}
