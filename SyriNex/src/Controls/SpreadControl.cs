using Model;

namespace SyriNex.Controls
{
    /// <summary>
    /// The invest control of the Spread and Spread On Demand trade boxes: a call wins above the
    /// box's upper boundary, a put below its lower one.
    /// </summary>
    public class SpreadControl : CallPutInvestControl
    {
        protected override string GetStrike(TradeBoxBasic box, bool isCall)
        {
            return isCall ? box.BoundaryAbove : box.BoundaryBelow;
        }
    }
}
