/*
 * Checks how TradeActionBasic derives its countdown, its sell figures and its boundaries from the
 * values set on it. UpdateExpirationTimer is given the current time explicitly, so the tests can
 * trace exact numbers without reading the clock.
 */
using System;
using Model;
using Xunit;

namespace SyriNex.Tests.Model
{
    public class TradeActionBasicTests
    {
        private static readonly DateTime Now = new DateTime(2026, 12, 14, 10, 0, 0);

        [Fact]
        public void ExpirationTimerCountsDownAnOpenTradeAndClosesItAtExpiry()
        {
            // The trade started 90 s before Now and expires 30 s after it: 120 s in all with 30 s
            // left, so 25 percent remains.
            var trade = new TradeActionBasic { TradingTime = Now.AddSeconds(-90), ExpirationTime = Now.AddSeconds(30) };

            trade.UpdateExpirationTimer(Now, 0);
            Assert.Equal(TimeSpan.FromSeconds(30), trade.Expiration);
            Assert.Equal(25m, trade.TimeRemainingInPercents);
            Assert.False(trade.IsExpiring);
            Assert.Equal(ETradeOpenStatus.Opened, trade.Status);

            // One second past expiry the countdown stops at zero instead of going negative, and
            // the trade becomes closed and hidden.
            trade.UpdateExpirationTimer(Now.AddSeconds(31), 0);
            Assert.Equal(TimeSpan.Zero, trade.Expiration);
            Assert.Equal(ETradeOpenStatus.Closed, trade.Status);
            Assert.False(trade.IsVisible);
        }

        [Fact]
        public void ExpirationTimerClearsTheCountdownOfATradeThatIsNotOpen()
        {
            var trade = new TradeActionBasic { ExpirationTime = Now.AddMinutes(1), Expiration = TimeSpan.FromSeconds(5) };
            // Status is set after the initializer, so the countdown already holds 5 seconds when
            // the trade stops being open.
            trade.Status = ETradeOpenStatus.Sold;

            trade.UpdateExpirationTimer(Now, 0);

            Assert.Null(trade.Expiration);
            Assert.Equal(0m, trade.TimeRemainingInPercents);
            Assert.False(trade.CanSell);
            Assert.False(trade.IsVisible);
        }

        [Fact]
        public void SellAmountsArePerLotWhenTheTradeHasLots()
        {
            // Without lots the payout is the sell price itself: 60 over an amount of 50 is shown
            // as 120.00 percent.
            var single = new TradeActionBasic { Amount = 50, SellPrice = 60 };
            Assert.Equal(60, single.SellPayout);
            Assert.Equal(string.Format("{0:f2}", 120.0), single.SellReturnRate);
            Assert.Equal(50 + 0, single.IncomeAmountPlusInvestment);

            // With lots each figure is per lot times LotAmount: 5.5 × 4 gives a payout of 22, 5.5
            // over a premium of 5 gives 110.00, and 22 minus 20 is shown as "2".
            var lots = new TradeActionBasic { Amount = 20, LotAmount = 4, LotPremium = 5, SellPrice = 5.5 };
            Assert.Equal(22, lots.SellPayout);
            Assert.Equal(string.Format("{0:f2}", 110.0), lots.SellReturnRate);
            Assert.Equal("2", lots.FloatingPl);
        }

        [Fact]
        public void BoundariesTakeTheAdditionalStrikeOnItsSideOfTheTradingStrike()
        {
            var above = new TradeActionBasic { TradingStrike = "1.10", AdditionalStrike = "1.12" };
            Assert.Equal("1.12", above.BoundaryAbove);
            Assert.Equal("1.10", above.BoundaryBelow);

            // An additional strike of "0" counts as none, so both boundaries fall back to the
            // trading strike; with no additional strike set at all, the boundary is empty.
            var none = new TradeActionBasic { TradingStrike = "1.10", AdditionalStrike = "0" };
            Assert.Equal("1.10", none.BoundaryAbove);
            Assert.Equal("1.10", none.BoundaryBelow);

            Assert.Equal(string.Empty, new TradeActionBasic { TradingStrike = "1.10" }.BoundaryAbove);
        }
    }
}
