using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Model;

namespace CA.Framework.Signals
{
    /// <summary>
    /// Defines the interface for any type of signal provider that we might use to fetch all
    /// TrendSignal.
    /// </summary>
    public interface ISignalProvider
    {
        Guid ProviderId { get; }
        Guid SubscriptionId { get; }
        bool IsStarted { get; }

        void Initialize(SignalProviderInitData data);
        void Start();
        void Stop();

        void AttachObserver(ISignalProviderObserver observer);
        void DetachObserver(ISignalProviderObserver observer);

        void NotifyObservers(IEnumerable<TrendSignal> signals);
        /// <summary>
        /// Error counterpart of the signal overload; observers get a message and an exception
        /// instead of signals.
        /// </summary>
        void NotifyObservers(string message, Exception exception);
    }
}
