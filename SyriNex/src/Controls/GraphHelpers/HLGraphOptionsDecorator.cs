using ModulusFE;

namespace SyriNex.Controls.GraphHelpers
{
    /// <summary>
    /// Decorator for the High/Low and On Demand trade boxes. Their chart shows what the ladder's
    /// does: a strike line at the latest close and a dotted line, marked with the side, at the
    /// strike the user picks a call or a put at.
    /// </summary>
    public class HLGraphOptionsDecorator : NHLGraphOptionDecorator
    {
        public HLGraphOptionsDecorator(StockChartX chart)
            : base(chart)
        {
        }
    }
}
