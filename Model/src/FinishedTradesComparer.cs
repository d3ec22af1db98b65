using System;
using System.Collections;
using System.Collections.Generic;

namespace Model
{
    /// <summary>
    /// Finished trade comparer
    /// </summary>
    /// <typeparam name="T">Comparable property</typeparam>
    public class FinishedTradesComparer<T>: IComparer<TradeActionBasic>, IComparer
        where T : IComparable
    {
        /// <summary>
        /// Getter for comparable property
        /// </summary>
        private readonly Func<TradeActionBasic, T> propertyGetter;

        /// <summary>
        /// Indicate ascending compare
        /// </summary>
        public bool IsAscending { get; private set; }

        /// <summary>
        /// Ctor with property for comparing trades
        /// </summary>
        /// <param name="property">Property of trade, tarding sortings</param>
        /// <param name="ascending">Sorting ascending</param>
        public FinishedTradesComparer(Func<TradeActionBasic, T> property, bool ascending = true)
        {
            this.propertyGetter = property;
            this.IsAscending = ascending;
        }

        /// <summary>
        /// Compare with Object x, Object y
        /// </summary>
        /// <param name="x">Object x</param>
        /// <param name="y">Object y</param>
        /// <returns>Comparing result</returns>
        public int Compare(object x, object y)
        {
            // Throws InvalidCastException if either object is not a TradeActionBasic.
            return Compare((TradeActionBasic)x, (TradeActionBasic)y);
        }

        /// <summary>
        /// Implementation of compare for two trades
        /// </summary>
        /// <param name="x">First trade</param>
        /// <param name="y">Second trade</param>
        /// <returns>Comparing result</returns>
        public int Compare(TradeActionBasic x, TradeActionBasic y)
        {
            // Closed and Sold both count as finished; every other status counts as open.
            var b1 = x.Status == ETradeOpenStatus.Closed || x.Status == ETradeOpenStatus.Sold;
            var b2 = y.Status == ETradeOpenStatus.Closed || y.Status == ETradeOpenStatus.Sold;

            // Finished trades always sort after open ones, whatever the direction, so the
            // direction only reorders trades within each group.
            if (b1 && !b2)
                return 1;
            else if (!b1 && b2)
                return -1;
            else
            {
                // Descending order comes from swapping the operands, so the finished/open grouping
                // above is left as is.
                if (!this.IsAscending)
                {
                    var tmp = x;
                    x = y;
                    y = tmp;
                }
                // Throws if x's property value is null; a null on y's side alone goes to that
                // type's own CompareTo.
                return this.propertyGetter(x).CompareTo(this.propertyGetter(y) );
            }
        }
    }

}
