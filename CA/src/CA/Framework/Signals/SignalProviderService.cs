using System;
using System.Collections.Generic;
using System.Linq;

using Model;

namespace CA.Framework.Signals
{
    /// <summary>
    /// The session's signal providers, kept by provider id, started and stopped together or one by
    /// one. What they report reaches one observer, which the service passes on: their signals as
    /// NewSignalsReceived, their errors (and its own failures to create, start or stop them) as
    /// SignalProviderException. Each provider is the type that its data's config "ProviderType"
    /// names (an assembly-qualified name of an ISignalProvider with a parameterless constructor).
    /// </summary>
    public sealed class SignalProviderService : ISignalProviderService
    {
        private const string ProviderTypeConfigKey = "ProviderType";

        private readonly object sync = new object();
        private readonly Dictionary<Guid, ISignalProvider> providers = new Dictionary<Guid, ISignalProvider>();
        private readonly ISignalProviderObserver observer = new SignalProviderObserver();

        public SignalProviderService()
        {
            observer.NewSignalsReceived += (sender, args) => NewSignalsReceived?.Invoke(this, args);
            observer.Exception += (sender, args) => SignalProviderException?.Invoke(this, args);
        }

        public event EventHandler<NewSignalsEventArgs> NewSignalsReceived;
        public event EventHandler<SignalProviderExceptionEventArgs> SignalProviderException;

        /// <summary>
        /// Replaces the providers with those of signalProviders, not started; the ones kept so far
        /// are stopped and let go.
        /// </summary>
        public void Initialize(IEnumerable<SignalProviderInitData> signalProviders)
        {
            lock (sync)
            {
                foreach (var provider in providers.Values)
                {
                    Run(provider, "stop", () => Release(provider));
                }
                providers.Clear();

                foreach (var data in signalProviders)
                {
                    Update(data);
                }
            }
        }

        /// <summary>
        /// The provider of the data's id takes the new data (a running one is restarted with it);
        /// a provider not kept yet is created, not started.
        /// </summary>
        public void Update(SignalProviderInitData signalProviderData)
        {
            lock (sync)
            {
                ISignalProvider provider;
                if (providers.TryGetValue(signalProviderData.Id, out provider))
                {
                    Run(provider, "take new settings", () =>
                    {
                        bool started = provider.IsStarted;
                        if (started)
                        {
                            provider.Stop();
                        }
                        provider.Initialize(signalProviderData);
                        if (started)
                        {
                            provider.Start();
                        }
                    });
                    return;
                }

                try
                {
                    provider = (ISignalProvider)Activator.CreateInstance(Type.GetType(signalProviderData.GetConfig(ProviderTypeConfigKey), true));
                    provider.Initialize(signalProviderData);
                }
                catch (Exception e)
                {
                    observer.NotifyErrorOccured($"Failed to create the signal provider {signalProviderData.Id:N}", e);
                    return;
                }
                provider.AttachObserver(observer);
                providers[signalProviderData.Id] = provider;
            }
        }

        public void Start()
        {
            lock (sync)
            {
                foreach (var id in providers.Keys.ToList())
                {
                    Start(id);
                }
            }
        }

        /// <summary>
        /// Starts the provider of that id unless it runs already; an id not kept is passed over.
        /// </summary>
        public void Start(Guid signalProviderId)
        {
            lock (sync)
            {
                ISignalProvider provider;
                if (providers.TryGetValue(signalProviderId, out provider) && !provider.IsStarted)
                {
                    Run(provider, "start", provider.Start);
                }
            }
        }

        public void Stop()
        {
            lock (sync)
            {
                foreach (var id in providers.Keys.ToList())
                {
                    Stop(id);
                }
            }
        }

        public void Stop(Guid signalProviderId)
        {
            lock (sync)
            {
                ISignalProvider provider;
                if (providers.TryGetValue(signalProviderId, out provider) && provider.IsStarted)
                {
                    Run(provider, "stop", provider.Stop);
                }
            }
        }

        private void Release(ISignalProvider provider)
        {
            if (provider.IsStarted)
            {
                provider.Stop();
            }
            provider.DetachObserver(observer);
        }

        /// <summary>
        /// A provider's failure is reported, and the other providers carry on.
        /// </summary>
        private void Run(ISignalProvider provider, string action, Action work)
        {
            try
            {
                work();
            }
            catch (Exception e)
            {
                observer.NotifyErrorOccured($"The signal provider {provider.ProviderId:N} failed to {action}", e);
            }
        }
    }
}
