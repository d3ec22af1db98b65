/*
 * Implements the decorator interface without drawing: Chart always returns null, SetStrike and the
 * selection handlers do nothing, and only the TradeBox reference is kept.
 */
using Model;
using ModulusFE;

namespace SyriNex.Controls.GraphHelpers
{
    /// <summary>
    /// This decorator does not draw anything.
    /// </summary>
    public class NullOptionDecorator : IGraphOptionDecorator
    {
        public StockChartX Chart
        {
            get { return null; }
        }

        private TradeBoxBasic tradeBox;
        public TradeBoxBasic TradeBox
        {
            get
            {
                return tradeBox;
            }
            set
            {
                tradeBox = value;
            }
        }

        public void SetStrike(double strike)
        {
        }

        public void OnCallSelected(double strike)
        {
        }

        public void OnPutSelected(double strike)
        {
        }

        public void Clear()
        {
            // Clearing drops the stored trade box, the only state this class holds.
            TradeBox = null;
        }
    }
}
