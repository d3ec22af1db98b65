using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using CA.Framework;
using CA.Framework.Logging;
using Castle.MicroKernel.Registration;
using Castle.Windsor;
using Lightstreamer.DotNet.Client;
using Model;
using Model.ClientModels;
using PELDEVIA.ZalteZa;
using Xunit;

namespace SyriNex.Tests.PELDEVIA
{
    /// <summary>
    /// The streaming provider under Mono: it connects through the Lightstreamer stand-in, whose
    /// OnClientConnected step stops at the WPF-bound settings, so the SOI list manager is driven
    /// with feed rows directly.
    /// </summary>
    public class ZalteZaFeedTests
    {
        private readonly ZalteZa provider;
        private readonly BlockingCollection<EConnectionStatus> statuses = new BlockingCollection<EConnectionStatus>();

        public ZalteZaFeedTests()
        {
            if (IoC.GetContainer() == null || !IoC.GetContainer().Kernel.HasComponent(typeof(ILoggerProvider)))
                IoC.RegisterContainer(new WindsorContainer().Register(Component.For<ILoggerProvider>().ImplementedBy<LocalLoggerProvider>()));
            provider = new ZalteZa();
            provider.UpdateConnectionStatusEvent += statuses.Add;
            provider.Init("42", new ZalreLioConfigurationData
            {
                ZalreLioLightStreamerUrl = "http://127.0.0.1:8080",
                ZalreLioLightStreamerAdapter = "TRADING",
                ZalreLioLightStreamerQuotesAdapter = "QUOTES",
                ZalreLioSoiSchema = "KEY COMMAND SOI_VALUE CALL_ASK CALL_BID PUT_ASK PUT_BID"
            });
        }

        private EConnectionStatus NextStatus()
        {
            EConnectionStatus status;
            Assert.True(statuses.TryTake(out status, 5000));
            return status;
        }

        [Fact]
        public void ConnectionStatusReachesTheProgramFromStartToShutdown()
        {
            Assert.Equal(EConnectionStatus.CONNECTING, NextStatus());
            Assert.Equal(EConnectionStatus.STREAMING, NextStatus());

            provider.Shutdown();

            Assert.Equal(EConnectionStatus.DISCONNECTED, NextStatus());
        }

        [Fact]
        public void SoiListSnapshotGoesOutAsOneListThenWithPricesThenRowByRow()
        {
            NextStatus();
            NextStatus();
            var lists = new List<List<SoiDataModel>>();
            var items = new List<KeyValuePair<SoiDataModel, EAction>>();
            provider.UpdateSoiListEvent += soi => lists.Add(soi.ToList());
            provider.UpdateSoiListItemEvent += (soi, action) => items.Add(new KeyValuePair<SoiDataModel, EAction>(soi, action));
            var manager = new SOIListManager();
            manager.registerListener(new SoiListChangeListener(provider, 7));
            manager.registerListener(new SoiListChangeListener(provider, 8));
            Assert.True(manager.Subscribe(7));
            Assert.False(manager.Subscribe(7));

            manager.updateLightstreamerItem(7, new Row(true, "3", "ADD", "1.25", "0.6", "0.5", "0.4", "0.3"));
            manager.updateLightstreamerItem(7, new Row(true, "4", "ADD", "1.5", "0.7", null, null, null));
            Assert.Empty(lists);
            manager.OnSnapshotEnd(7);
            manager.updateLightstreamerItem(7, new Row(false, "3", "DELETE", null, null, null, null, null));
            manager.updateLightstreamerItem(8, new Row(false, "9", "ADD", "2", "1", "1", "1", "1"));
            provider.Shutdown();

            var first = Assert.Single(lists);
            Assert.Equal(new[] { 3, 4 }, first.Select(s => s.SoiID).ToArray());
            Assert.Equal(new[] { 1.25, 1.5 }, first.Select(s => s.SoiValue).ToArray());
            Assert.All(first, s => Assert.Equal(7, s.OptionInstanceID));
            Assert.All(first, s => Assert.Equal(0, s.CallAskPrice));
            Assert.Equal(new[] { EAction.Update, EAction.Update, EAction.Delete }, items.Select(i => i.Value).ToArray());
            Assert.Equal(new[] { 3, 4, 3 }, items.Select(i => i.Key.SoiID).ToArray());
            Assert.Equal(0.6, items[0].Key.CallAskPrice);
            Assert.Equal(0.3, items[0].Key.PutBidPrice);
            Assert.Equal(0.7, items[1].Key.CallAskPrice);
        }

        private class Row : IUpdateInfo
        {
            private readonly string[] values;

            public Row(bool snapshot, params string[] values)
            {
                Snapshot = snapshot;
                this.values = values;
            }

            public string GetNewValue(int fieldPos)
            {
                return values[fieldPos - 1];
            }

            public bool Snapshot { get; private set; }

            public int NumFields
            {
                get { return values.Length; }
            }
        }

        public class LocalLoggerProvider : ILoggerProvider
        {
            public ILogger DefaultLogger
            {
                get { return new LocalLogger("tests"); }
            }

            public ILogger GetLogger(string name)
            {
                return new LocalLogger(name);
            }
        }
    }
}
