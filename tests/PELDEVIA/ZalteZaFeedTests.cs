/*
 * Drives the streaming provider end to end against a new BackendServer for each test. The
 * constructor starts the server and logs the trader in through the provider client to get a
 * session. It then wires the provider's events into blocking queues before Init, so events raised
 * once the connection starts are kept. Each test drains these queues with Until and compares what
 * the feed pushed with what the desk holds or with what the trading client did. Dispose shuts the
 * provider down first and then stops the server.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Model;
using Model.ClientModels;
using PELDEVIA.ZalteZa;
using SyriNex.Backend;
using Xunit;

namespace SyriNex.Tests.PELDEVIA
{
    /// <summary>
    /// The streaming provider joined as DataService joins it: started with the trader's id and the
    /// operator configs of a fresh back end, it receives the back end's push feed through the
    /// Lightstreamer stand-in. Buys and sells go through the provider client (TORDALOR.ZalteZa), as
    /// the program makes them.
    /// </summary>
    public sealed class ZalteZaFeedTests : IDisposable
    {
        private readonly BackendServer server;
        private readonly TORDALOR.ZalteZa.ZalteZa trading;
        private readonly UserIdentification user;
        private readonly ZalteZa provider;
        /// <summary>
        /// Each queue is filled by one provider event and drained by the test thread through Until,
        /// which waits with a timeout.
        /// </summary>
        private readonly BlockingCollection<EConnectionStatus> statuses = new BlockingCollection<EConnectionStatus>();
        private readonly BlockingCollection<Tuple<TradeBoxBasic, EAction>> boxes = new BlockingCollection<Tuple<TradeBoxBasic, EAction>>();
        private readonly BlockingCollection<Tuple<TradeActionBasic, EAction>> trades = new BlockingCollection<Tuple<TradeActionBasic, EAction>>();

        public ZalteZaFeedTests()
        {
            TestBackend.RegisterLogger();
            server = TestBackend.Start();
            var configs = TestBackend.OperatorConfigs(server);
            trading = new TORDALOR.ZalteZa.ZalteZa(configs);
            // The session and trader id from this login make up the user that buys and sells. Init
            // is given the same trader id, which ties the feed's trade events to that user.
            var login = trading.Login(new LoginData(Guid.Empty, "trader", "trader123", "1.0"));
            user = new UserIdentification(login.SessionID, Guid.Empty, login.TraderID, "trader");

            provider = new ZalteZa();
            // These handlers are attached before Init so that the CONNECTING status and the first
            // snapshot can reach the queues and are not missed.
            provider.UpdateConnectionStatusEvent += statuses.Add;
            provider.UpdateTradeBoxesEvent += (box, action) => boxes.Add(Tuple.Create(box, action));
            provider.UpdateTradeActionsEvent += (trade, action) => trades.Add(Tuple.Create(trade, action));
            provider.Init(login.TraderID, configs.ProviderConfigurationData);
        }

        public void Dispose()
        {
            provider.Shutdown();
            server.Stop();
        }

        /// <summary>
        /// The events up to and including the first that matches.
        /// </summary>
        private static List<T> Until<T>(BlockingCollection<T> events, Func<T, bool> last)
        {
            // Every event taken is kept, including the matching one, which ends the list. Each
            // take waits up to ten seconds, and a take that times out fails the test with the
            // given message.
            var seen = new List<T>();
            T next;
            do
            {
                Assert.True(events.TryTake(out next, 10000), "No such event in time");
                seen.Add(next);
            }
            while (!last(next));
            return seen;
        }

        /// <summary>
        /// The trade boxes of the feed's snapshot.
        /// </summary>
        private List<TradeBoxBasic> Snapshot()
        {
            // The snapshot is a run of Add events closed by a Snapshot marker; only the Adds are
            // kept as boxes, and the marker is dropped.
            return Until(boxes, e => e.Item2 == EAction.Snapshot).Where(e => e.Item2 == EAction.Add).Select(e => e.Item1).ToList();
        }

        [Fact]
        public void TradeBoxesOfEachAssetAndTypeArriveThenChange()
        {
            var added = Snapshot();
            // Read after the snapshot has arrived, so every opened box must already have opened
            // and must not have stopped yet at this time.
            var now = DateTime.UtcNow;

            foreach (var asset in server.Desk.Assets)
            {
                var open = added.Where(b => b.AssetName == asset && b.OptionStatus == EOptionStatus.Opened).ToList();
                // Each asset must have all three box types among its opened boxes; Distinct and
                // OrderBy make the check ignore how many boxes there are and in what order.
                Assert.Equal(new[] { ETradeBoxType.HighLow, ETradeBoxType.NewHighLow, ETradeBoxType.Spread }, open.Select(b => b.TradeBoxType).Distinct().OrderBy(t => t).ToArray());
                Assert.All(open, b => Assert.True(b.OpenTime <= now && now < b.StopTime && b.StopTime < b.ExpirationTime));
            }
            var spread = added.First(b => b.TradeBoxType == ETradeBoxType.Spread);
            Assert.True(decimal.Parse(spread.BoundaryBelow, CultureInfo.InvariantCulture) < decimal.Parse(spread.BoundaryAbove, CultureInfo.InvariantCulture));
            // Skips the events that come before the first Update and requires that update to be
            // about a box from the snapshot.
            var update = Until(boxes, e => e.Item2 == EAction.Update).Last().Item1;
            Assert.Contains(added, b => b.TradeBoxID == update.TradeBoxID);
        }

        [Fact]
        public void AnInstancesStrikeArrivesAsSnapshotThenEachSecond()
        {
            var box = Snapshot().First();
            var strikes = new BlockingCollection<Tuple<int, global::Model.Strike, EAction>>();
            // Attached before SubscribeOptionInstance so that the strike snapshot lands in the
            // queue.
            provider.UpdateOptionInstanceEvent += (id, strike, action) => strikes.Add(Tuple.Create(id, strike, action));

            Assert.True(provider.SubscribeOptionInstance(box.OptionInstanceID));

            // The run must start with an Add and end with the Snapshot marker. The next Update
            // must be for the same instance, have a later time point and stay within one percent
            // of the first strike's value.
            var snapshot = Until(strikes, e => e.Item3 == EAction.Snapshot);
            var next = Until(strikes, e => e.Item3 == EAction.Update).Last();
            Assert.Equal(EAction.Add, snapshot[0].Item3);
            Assert.All(snapshot.Concat(new[] { next }), e => Assert.Equal(box.OptionInstanceID, e.Item1));
            Assert.True(next.Item2.TimePoint > snapshot[0].Item2.TimePoint);
            Assert.InRange(next.Item2.Value, snapshot[0].Item2.Value * 0.99, snapshot[0].Item2.Value * 1.01);
        }

        [Fact]
        public void ALadderInstancesLevelsAndTradesArePricedPerLot()
        {
            // The latest listed, whose levels lie around the price.
            var ladder = Snapshot().Where(b => b.TradeBoxType == ETradeBoxType.NewHighLow).OrderBy(b => b.OpenTime).Last();
            var lists = new BlockingCollection<List<SoiDataModel>>();
            var prices = new BlockingCollection<SoiDataModel>();
            // Whole lists come through UpdateSoiListEvent and are copied with ToList; prices come
            // one level at a time through UpdateSoiListItemEvent.
            provider.UpdateSoiListEvent += soi => lists.Add(soi.ToList());
            provider.UpdateSoiListItemEvent += (soi, action) => prices.Add(soi);

            Assert.True(provider.SubscribeSoiList(ladder.OptionInstanceID));

            List<SoiDataModel> levels;
            Assert.True(lists.TryTake(out levels, 10000));
            Assert.Equal(5, levels.Count);
            Assert.Equal(levels.OrderBy(l => l.SoiValue), levels);
            // One priced item is taken for each level, and their ids must come in the same order
            // as the levels'.
            var priced = levels.Select(l => { SoiDataModel p; Assert.True(prices.TryTake(out p, 10000)); return p; }).ToList();
            Assert.Equal(levels.Select(l => l.SoiID), priced.Select(p => p.SoiID));
            Assert.All(priced, p => Assert.True(0 < p.CallBidPrice && p.CallBidPrice < p.CallAskPrice && p.CallAskPrice < 10));
            // With the levels sorted by value, the call's ask falls and the put's ask rises as the
            // level goes up.
            Assert.True(priced.First().CallAskPrice > priced.Last().CallAskPrice && priced.First().PutAskPrice < priced.Last().PutAskPrice);

            // Three lots of the lowest level's call: the trade sells for no more than its payout.
            var bought = trading.Buy(new BuyProperties { User = user, OptionID = ladder.OptionInstanceID, InvestType = EInvestType.Up, Amount = (decimal)(3 * priced[0].CallAskPrice), SuboptionId = priced[0].SoiID, LotAmount = 3, LotSize = TradingDesk.LotAmount });
            // Last is the matching event itself, because Until stops at the first event for this
            // trade id.
            var trade = Until(trades, e => e.Item1.TradeActionID == bought.TradeActionID).Last().Item1;
            // The payout must be at least one cent and no more than the full amount of three lots.
            Assert.InRange(trade.SellPayout, 0.01, 3 * TradingDesk.LotAmount);
        }

        [Fact]
        public void ABuyArrivesAsATradeActionAndClosesWhenSold()
        {
            // The box is picked with more than a minute left before StopTime, so that it is still
            // before its stop time during the buy and sell that follow.
            var box = Snapshot().First(b => b.TradeBoxType == ETradeBoxType.HighLow && b.StopTime > DateTime.UtcNow.AddMinutes(1));

            // The strike string is parsed with the invariant culture, as the spread boundaries are
            // parsed above.
            var bought = trading.Buy(new BuyProperties { User = user, OptionID = box.OptionInstanceID, OptionType = (int)TORDALOR.ZalteZa.EMPOptionType.Regular, InvestType = EInvestType.Up, Amount = 100, Strike = decimal.Parse(box.Strike, CultureInfo.InvariantCulture) });
            var opened = Until(trades, e => e.Item1.TradeActionID == bought.TradeActionID).Last();
            // Sells at the price that the feed reported for the opened trade.
            var sold = trading.Sell(new SellProperties { User = user, TradeActionID = bought.TradeActionID, SellPrice = opened.Item1.SellPrice });
            var closed = Until(trades, e => e.Item1.TradeActionID == bought.TradeActionID && e.Item1.Status == ETradeOpenStatus.Sold).Last();

            Assert.Equal(EAction.Add, opened.Item2);
            Assert.Equal(ETradeOpenStatus.Opened, opened.Item1.Status);
            Assert.Equal(box.AssetName, opened.Item1.AssetName);
            Assert.Equal(box.ExpirationTime, opened.Item1.ExpirationTime);
            Assert.True(opened.Item1.CanSell);
            Assert.InRange(opened.Item1.SellPrice, 0.01, 180);
            Assert.Equal(0, sold.ErrorCode);
            Assert.Equal(EAction.Update, closed.Item2);
            Assert.False(closed.Item1.CanSell);
            // The sold trade's income must equal its sell price minus the 100 invested, to two
            // decimal places.
            Assert.Equal(opened.Item1.SellPrice - 100, closed.Item1.IncomeAmount, 2);
        }

        [Fact]
        public void LosingThePushServerEndsTheSession()
        {
            // The first statuses must be exactly CONNECTING and then STREAMING, and both must
            // arrive before the server is stopped.
            Assert.Equal(new[] { EConnectionStatus.CONNECTING, EConnectionStatus.STREAMING }, Until(statuses, s => s == EConnectionStatus.STREAMING).ToArray());

            server.Stop();

            // An always-true condition makes Until take just the next status, which must be
            // DISCONNECTED.
            Assert.Equal(EConnectionStatus.DISCONNECTED, Until(statuses, s => true).Single());
        }
    }
}
