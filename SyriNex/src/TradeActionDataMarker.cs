namespace SyriNex
{
    /// <summary>
    /// The label of a trade action's marker on the chart: the chart shows its text (an up arrow for
    /// a call, a down arrow for a put) where the trade was opened.
    /// </summary>
    public class TradeActionDataMarker
    {
        private readonly bool isCall;

        public TradeActionDataMarker(bool isCall)
        {
            this.isCall = isCall;
        }

        public override string ToString()
        {
            return isCall ? "▲" : "▼";
        }
    }
}
