using Model;
using ModulusFE;

namespace SyriNex.Controls.GraphHelpers
{
    /// <summary>
    /// Draws what belongs to one option type on a graph's chart: the strike of the shown trade box
    /// and the side (call or put) the user picks in the invest control. GraphControl creates one
    /// per loaded trade box and clears it before it takes the next.
    /// </summary>
    public interface IGraphOptionDecorator
    {
        /// <summary>
        /// The chart drawn on; null where nothing is drawn.
        /// </summary>
        StockChartX Chart { get; }

        TradeBoxBasic TradeBox { get; set; }

        /// <summary>
        /// Called with each close price as it reaches the chart.
        /// </summary>
        void SetStrike(double strike);

        void OnCallSelected(double strike);

        void OnPutSelected(double strike);

        /// <summary>
        /// Removes what this decorator has drawn.
        /// </summary>
        void Clear();
    }
}
