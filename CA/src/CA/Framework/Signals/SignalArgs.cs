/*
 * Event argument types for signal providers: one carries a batch of new trend signals together
 * with the provider that produced them, the other carries a provider failure.
 */
#region

using System;
using System.Collections.Generic;
using Model;

#endregion

namespace CA.Framework.Signals
{
    public sealed class NewSignalsEventArgs : EventArgs
    {
        public ISignalProvider SignalProvider { get; private set; }
        public IEnumerable<TrendSignal> Signals { get; private set; }

        public NewSignalsEventArgs(IEnumerable<TrendSignal> signals, ISignalProvider signalProvider)
        {
            Signals = signals;
            SignalProvider = signalProvider;
        }
    }

    public class SignalProviderExceptionEventArgs : EventArgs
    {
        public string Message { get; private set; }
        public Exception Exception { get; private set; }

        /// <summary>
        /// Message stays null with this constructor, so handlers should not assume it is set.
        /// </summary>
        public SignalProviderExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public SignalProviderExceptionEventArgs(string message, Exception exception)
        {
            Message = message;
            Exception = exception;
        }
    }
}
