/*
 * Settings for one graph: asset name, optional trade box type, mountain mode flag and candle
 * width.
 */
namespace Model
{
    public class GraphSettings
    {
        public GraphSettings()
        {
            // New instances start with a candle width of 60.
            this.CandlesWidth = 60;
        }

        public string AssetName { get; set; }
        public ETradeBoxType? TradeBoxType { get; set; }
        public bool IsMountainMode { get; set; }
        public int CandlesWidth { get; set; }
    }
}
