using ModulusFE;

namespace SyriNex.Controls.GraphHelpers
{
    /// <summary>
    /// Decorator for the Spread and Spread On Demand trade boxes. A spread's call wins above its
    /// upper boundary and its put below its lower one, so its chart shows what One Touch's does:
    /// both boundaries while the box is open, the chosen side's alone once a side is picked, and
    /// a strike line at the latest close.
    /// </summary>
    public class SpreadGraphOptionsDecorator : OTGraphOptionDecorator
    {
        public SpreadGraphOptionsDecorator(StockChartX chart)
            : base(chart)
        {
        }
    }
}
