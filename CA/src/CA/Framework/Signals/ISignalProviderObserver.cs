using System;
using System.Collections.Generic;

using Model;

namespace CA.Framework.Signals
{
    /// <summary>
    /// Represents an interface for an observer object of the ISignalProvider.
    /// </summary>
    public interface ISignalProviderObserver
    {
        event EventHandler<NewSignalsEventArgs> NewSignalsReceived;
        event EventHandler<SignalProviderExceptionEventArgs> Exception;

        /// <summary>
        /// Takes the sending provider so an observer attached to several providers can tell where
        /// the signals came from.
        /// </summary>
        void NotifyNewSignalsReceived(IEnumerable<TrendSignal> signals, ISignalProvider signalProvider);
        void NotifyErrorOccured(string message, Exception exception);
    }
}
