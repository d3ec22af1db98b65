using Model;

namespace SyriNex.Controls
{
    /// <summary>
    /// The invest control of the High/Low, On Demand, Range and One Touch trade boxes: a call or a
    /// put at the box's current strike.
    /// </summary>
    public class HighLowControl : CallPutInvestControl
    {
        protected override string GetStrike(TradeBoxBasic box, bool isCall)
        {
            return box.Strike;
        }
    }
}
