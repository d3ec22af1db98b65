using System;
using System.Collections.Generic;

using Model;

namespace CA.Framework.Signals
{
    /// <summary>
    /// Turns what signal providers report into events: their signals as NewSignalsReceived, their
    /// errors as Exception. The events are raised on the reporting provider's thread.
    /// </summary>
    public sealed class SignalProviderObserver : ISignalProviderObserver
    {
        public event EventHandler<NewSignalsEventArgs> NewSignalsReceived;
        public event EventHandler<SignalProviderExceptionEventArgs> Exception;

        public void NotifyNewSignalsReceived(IEnumerable<TrendSignal> signals, ISignalProvider signalProvider)
        {
            NewSignalsReceived?.Invoke(this, new NewSignalsEventArgs(signals, signalProvider));
        }

        public void NotifyErrorOccured(string message, System.Exception exception)
        {
            Exception?.Invoke(this, new SignalProviderExceptionEventArgs(message, exception));
        }
    }
}
