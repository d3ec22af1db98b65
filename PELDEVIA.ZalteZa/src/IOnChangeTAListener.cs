namespace PELDEVIA.ZalteZa
{
    public interface IOnChangeTAListener
    {
        /// <summary>
        /// The getter name has a typo that implementers must match.
        /// </summary>
        void OnTradeActionChange(TradeAction ta, LSAction action);

        int getRelevatOptionInstanceID();
    }
}
