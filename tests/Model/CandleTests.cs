/*
 * Checks how Candle folds strikes into open, close, high and low, and how StrikesCandlesStorage
 * keeps candles for each width. Each strike is built from the fixed Start plus a number of
 * seconds, so the strikes' times decide open and close, whatever order they are passed in.
 * CandleFrom sets every price to the first strike's value and then also passes that strike through
 * UpdateCandle, so the candle holds it among its strikes before a test adds more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Model;
using Xunit;

namespace SyriNex.Tests.Model
{
    public class CandleTests
    {
        private static readonly DateTime Start = new DateTime(2026, 12, 14, 10, 0, 0);

        private static Strike At(int second, double value)
        {
            return new Strike { TimePoint = Start.AddSeconds(second).Ticks, Value = value };
        }

        private static Candle CandleFrom(Strike first)
        {
            var candle = new Candle { Start = new DateTime(first.TimePoint), End = new DateTime(first.TimePoint), Open = first.Value, Close = first.Value, High = first.Value, Low = first.Value };
            candle.UpdateCandle(first);
            return candle;
        }

        [Fact]
        public void StrikesMoveOpenCloseHighAndLowByTheirTimeAndValue()
        {
            var candle = CandleFrom(At(10, 1.5));
            var changed = new List<string>();
            candle.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Strikes at 10 s 1.5, 20 s 1.75, 5 s 1.25 and 15 s 1.125: the earliest (5 s) gives
            // Open 1.25, the latest (20 s) gives Close 1.75, and the extremes give High 1.75 and
            // Low 1.125.
            candle.UpdateCandle(At(20, 1.75));
            candle.UpdateCandle(At(5, 1.25));
            candle.UpdateCandle(At(15, 1.125));

            Assert.Equal(1.25, candle.Open);
            Assert.Equal(1.75, candle.Close);
            Assert.Equal(1.75, candle.High);
            Assert.Equal(1.125, candle.Low);
            Assert.Equal(1.75, candle.Volume);
            // 3 is the number of decimals in 1.125, the value with the most decimals among those
            // passed.
            Assert.Equal(3, candle.Precision);
            Assert.Contains("Open", changed);
            Assert.Contains("Low", changed);
        }

        [Fact]
        public void DeletingAStrikeRecomputesTheCandleFromTheStrikesLeft()
        {
            var candle = CandleFrom(At(10, 1.5));
            candle.UpdateCandle(At(20, 1.75));
            candle.UpdateCandle(At(30, 1.25));

            // The strike passed here is a new object with the same time and value as the one
            // added. The strikes left are 10 s 1.5 and 20 s 1.75, which gives open 1.5, close and
            // high 1.75, and low 1.5.
            candle.DeleteStrike(At(30, 1.25));

            Assert.Equal(1.5, candle.Open);
            Assert.Equal(1.75, candle.Close);
            Assert.Equal(1.75, candle.High);
            Assert.Equal(1.5, candle.Low);
        }

        [Fact]
        public void StorageKeepsAtMostTheMaximumPerWidthDroppingTheEarliest()
        {
            // Capacity 3: the fourth candle added under width 60 drops the one at Start, leaving
            // minutes 1 to 3. Width 300 stays empty because every candle is added under 60.
            var storage = new StrikesCandlesStorage(3);
            storage.InitCandleWidths(new List<int> { 60, 300 });
            for (int i = 0; i < 4; i++)
            {
                storage.AddCandle(Start.AddMinutes(i), At(i * 60, 1 + i), 60, false);
            }

            Assert.Equal(new[] { Start.AddMinutes(1), Start.AddMinutes(2), Start.AddMinutes(3) }, storage.Candles[60].Select(c => c.Date));
            // After four adds passing false the count is expected to be 2, and after one more
            // passing true it is 3; the test expects the count to rise only on the add that passes
            // true.
            Assert.Equal(2, storage.CandlesCount[60]);
            Assert.Empty(storage.Candles[300]);

            storage.AddCandle(Start.AddMinutes(9), At(540, 9), 60, true);
            Assert.Equal(3, storage.CandlesCount[60]);
        }

        [Fact]
        public void StorageCopyIsIndependentOfTheSource()
        {
            var storage = new StrikesCandlesStorage(5);
            storage.InitCandleWidths(new List<int> { 60 });
            storage.AddCandle(Start, At(0, 1.5), 60, false);

            // The copy is taken before the source's candle is changed and the source is cleared;
            // neither change may touch the copy's single candle or its count.
            var copy = storage.CreateCopy();
            storage.Candles[60][0].UpdateCandle(At(30, 2.5));
            storage.ClearCandles();

            Assert.Single(copy.Candles[60]);
            Assert.Equal(1.5, copy.Candles[60][0].High);
            Assert.Equal(1, copy.CandlesCount[60]);
        }
    }
}
