/*
 * Runs SignalProviderService against a BackendServer started for each test. The constructor starts
 * the server and routes the service's two events into blocking queues. Tests fetch the trader's
 * subscription settings over HTTP, call Initialize and then Start, and wait up to ten seconds for
 * an event. Dispose stops the service before the server it reads signals from.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using CA.Framework.Signals;
using Model;
using SyriNex.Backend;
using Xunit;

namespace SyriNex.Tests.Signals
{
    /// <summary>
    /// The signal providers of a session, run by the service the program creates: the settings come
    /// from the provider of the user's subscription at the stand-in back end, and the provider they
    /// name asks that back end for its signals.
    /// </summary>
    public sealed class SignalProviderServiceTests : IDisposable
    {
        private readonly BackendServer server;
        private readonly SignalProviderService service = new SignalProviderService();
        /// <summary>
        /// BlockingCollection lets a test wait with a timeout for events that the running service
        /// raises.
        /// </summary>
        private readonly BlockingCollection<NewSignalsEventArgs> received = new BlockingCollection<NewSignalsEventArgs>();
        private readonly BlockingCollection<SignalProviderExceptionEventArgs> errors = new BlockingCollection<SignalProviderExceptionEventArgs>();

        public SignalProviderServiceTests()
        {
            server = TestBackend.Start();

            // The handlers are attached before any test calls Start, so no early signals or errors
            // are missed.
            service.NewSignalsReceived += (sender, args) => received.Add(args);
            service.SignalProviderException += (sender, args) => errors.Add(args);
        }

        public void Dispose()
        {
            service.Stop();
            server.Stop();
        }

        private SignalProviderInitData Subscription()
        {
            using (var client = new HttpClient { BaseAddress = new Uri(server.BaseUrl) })
            {
                // Blocks on .Result for both the post and the read. Single throws unless the
                // trader has exactly one subscription.
                var provider = client.PostAsJsonAsync("Signals/GetUserSignalSubscriptions", new GetSignalSubscriptionRequest { UserName = "trader" }).Result
                    .Content.ReadAsAsync<SignalSubscriptionResponse>().Result.Subscriptions.Single().SignalProvider;
                // Only Id, Configs and Maps of the subscribed provider are passed on to the
                // service.
                return new SignalProviderInitData { Id = provider.Id, Configs = provider.Configs, Maps = provider.Maps };
            }
        }

        [Fact]
        public void TheSubscribedFeedsSignalsReachNewSignalsReceivedUntilItStops()
        {
            var subscription = Subscription();
            service.Initialize(new[] { subscription });
            service.Start();

            NewSignalsEventArgs args;
            Assert.True(received.TryTake(out args, 10000));
            Assert.Equal(subscription.Id, args.SignalProvider.ProviderId);
            Assert.True(args.SignalProvider.IsStarted);
            Assert.NotEmpty(args.Signals);
            Assert.All(args.Signals, signal =>
            {
                Assert.Contains(signal.AssetName, server.Desk.Assets);
                // SignalLength is in seconds, so it must equal ExpiryMinutes × 60, and each
                // expiration must fall between now and now plus that length.
                Assert.Equal(TradingDesk.ExpiryMinutes * 60, signal.SignalLength);
                Assert.InRange(signal.ExpirationTime, DateTime.Now, DateTime.Now.AddSeconds(signal.SignalLength));
            });

            service.Stop();

            // The args hold the running provider object itself, so after Stop the same object must
            // report IsStarted false.
            Assert.False(args.SignalProvider.IsStarted);
            Assert.Empty(errors);
        }

        [Fact]
        public void AProviderThatCannotBeMadeOrCannotReachItsFeedIsReported()
        {
            var feed = Subscription().Configs;
            // These configs have no ProviderType key, so building the provider is expected to fail
            // with KeyNotFoundException.
            var unnamed = new SignalProviderInitData { Id = Guid.NewGuid(), Configs = new Dictionary<string, string>() };
            var unreachable = new SignalProviderInitData
            {
                Id = Guid.NewGuid(),
                Configs = new Dictionary<string, string> { { "ProviderType", feed["ProviderType"] }, { "Url", server.BaseUrl + "Signals/Missing" } }
            };

            service.Initialize(new[] { unnamed, unreachable });
            service.Start();

            SignalProviderExceptionEventArgs notMade, notReached;
            Assert.True(errors.TryTake(out notMade, 10000));
            // The message is expected to hold the provider's Id in "N" format, which is 32 digits
            // with no hyphens.
            Assert.Contains(unnamed.Id.ToString("N"), notMade.Message);
            Assert.IsType<KeyNotFoundException>(notMade.Exception);
            // The errors are taken in order: the provider that could not be made first, then the
            // one that could not reach its feed.
            Assert.True(errors.TryTake(out notReached, 10000));
            Assert.Contains(server.BaseUrl + "Signals/Missing", notReached.Message);
            Assert.NotNull(notReached.Exception);
            // Neither broken provider may produce any signals.
            Assert.Empty(received);
        }
    }
}
