/*
 * Checks the operator-configs request of SWSConnector against a BackendServer, looking at which
 * offers come back for a given client version and demo mode. xUnit builds a new instance for each
 * test, so each test gets its own server from the field initializer and its own connector from the
 * constructor, and Dispose stops that server. Configs is the one path to the back end. Two tests
 * then follow the returned URLs with WebClient to show that they answer, and the retry test hands
 * the update URL to AppUpdaterService.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using Model;
using Model.Responses;
using SyriNex.Backend;
using SyriNex.BusinessLogic.Services;
using Xunit;

namespace SyriNex.Tests.Login
{
    /// <summary>
    /// The offers the login window reads from the operator's configs, fetched by the program's own
    /// connector from the stand-in back end: the update for an older client, the go-live
    /// invitation for a demo login.
    /// </summary>
    public sealed class OperatorConfigsTests : IDisposable
    {
        /// <summary>
        /// Started in the field initializer, which runs before the constructor, so server.BaseUrl
        /// is ready when the connector is built.
        /// </summary>
        private readonly BackendServer server = TestBackend.Start();
        private readonly SWSConnector connector;

        public OperatorConfigsTests()
        {
            TestBackend.RegisterLogger();
            connector = new SWSConnector(server.BaseUrl);
        }

        public void Dispose()
        {
            server.Stop();
        }

        /// <summary>
        /// Every call logs in as the same trader with Guid.Empty; only the version and the demo
        /// mode change between calls.
        /// </summary>
        private LoginResponse Configs(string appVersion, DemoMode demoMode)
        {
            return connector.GetOperatorConfigs(new LoginData(Guid.Empty, "trader", "trader123", appVersion) { DemoMode = demoMode });
        }

        [Fact]
        public void AnOlderClientIsOfferedTheUpdateWhoseFileDownloadsAndTheLatestOneNone()
        {
            var older = Configs("0.9.0.0", DemoMode.None);

            Assert.Equal("1.0.0.0", older.UpdateInfo.LatestVersion);
            using (var client = new WebClient())
            {
                Assert.NotNull(client.DownloadData(older.UpdateInfo.UpdateFileUrl));
            }
            // The version matching LatestVersion gets no UpdateInfo at all, not an empty one.
            Assert.Null(Configs("1.0.0.0", DemoMode.None).UpdateInfo);
        }

        [Fact]
        public void ADownloadOfTheUpdateTriedAgainEndsOnceForEachTry()
        {
            var url = Configs("0.9.0.0", DemoMode.None).UpdateInfo.UpdateFileUrl;
            var updater = new AppUpdaterService();
            var ends = new BlockingCollection<Exception>();
            Exception end;

            for (int attempt = 0; attempt < 2; attempt++)
            {
                // The end callback adds its argument to ends, and a null argument counts as a
                // successful end, so each try must add exactly one entry.
                updater.DownloadUpdate(url, (loaded, total) => { }, ends.Add);
                Assert.True(ends.TryTake(out end, 10000));
                Assert.Null(end);
            }
            // A one-second wait that finds nothing shows that neither try reported a second end.
            Assert.False(ends.TryTake(out end, 1000));
        }

        [Fact]
        public void ADemoLoginIsInvitedToGoLiveAtAPageThatAnswersAndALiveOneIsNot()
        {
            var demo = Configs("1.0.0.0", DemoMode.Demo).ProviderConfigurationData;
            var live = Configs("1.0.0.0", DemoMode.None).ProviderConfigurationData;

            Assert.True(demo.DemoPopupInterval > 0);
            using (var client = new WebClient())
            {
                Assert.Contains("Go live", client.DownloadString(demo.GoLiveUrl));
            }
            // A live login gets a zero interval and a null URL, so it is never shown the
            // invitation.
            Assert.Equal(0, live.DemoPopupInterval);
            Assert.Null(live.GoLiveUrl);
        }
    }
}
