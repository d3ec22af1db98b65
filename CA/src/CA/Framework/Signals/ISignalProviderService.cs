/*
 * Declares a service contract that builds signal providers from init data, starts or stops them
 * all or one by id, and reports their signals and errors through events.
 */
using System;
using System.Collections.Generic;

using Model;

namespace CA.Framework.Signals
{
    public interface ISignalProviderService
    {
        event EventHandler<NewSignalsEventArgs> NewSignalsReceived;
        event EventHandler<SignalProviderExceptionEventArgs> SignalProviderException;

        void Initialize(IEnumerable<SignalProviderInitData> signalProviders);
        void Update(SignalProviderInitData signalProviderData);
        void Start();
        void Start(Guid signalProviderId);
        void Stop();
        void Stop(Guid signalProviderId);
    }
}
