/*
 * Checks that FinishedTradesComparer puts opened trades ahead of closed and sold ones in both
 * directions, applying the selected key only within each group. Ascending gives opened 2, 4 and
 * then finished 1, 3; descending reverses each group to 4, 2 and then 3, 1.
 */
using System.Collections.Generic;
using System.Linq;
using Model;
using Xunit;

namespace SyriNex.Tests.Model
{
    public class FinishedTradesComparerTests
    {
        private static TradeActionBasic Trade(int id, ETradeOpenStatus status)
        {
            return new TradeActionBasic { TradeActionID = id, Status = status };
        }

        private static int[] Sorted(bool ascending)
        {
            var trades = new List<TradeActionBasic>
            {
                Trade(1, ETradeOpenStatus.Closed), Trade(2, ETradeOpenStatus.Opened), Trade(3, ETradeOpenStatus.Sold), Trade(4, ETradeOpenStatus.Opened)
            };
            trades.Sort(new FinishedTradesComparer<int>(t => t.TradeActionID, ascending));
            return trades.Select(t => t.TradeActionID).ToArray();
        }

        [Fact]
        public void OpenTradesComeBeforeFinishedOnesInEitherDirection()
        {
            Assert.Equal(new[] { 2, 4, 1, 3 }, Sorted(true));
            Assert.Equal(new[] { 4, 2, 3, 1 }, Sorted(false));
        }
    }
}
