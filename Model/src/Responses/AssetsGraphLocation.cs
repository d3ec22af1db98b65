/*
 * Places a named asset in a window position, optionally with a trade box type; LoginResponse lists
 * these as the default layout.
 */
namespace Model.Responses
{
    public class AssetsGraphLocation
    {
        public AssetsGraphLocation()
        { }

        public AssetsGraphLocation(string assetName, EWindowViewMode location)
        {
            AssetName = assetName;
            Location = location;
        }

        /// <summary>
        /// Chains to the two-argument constructor, then adds the trade box type, which may be null.
        /// </summary>
        public AssetsGraphLocation(string assetName, EWindowViewMode location, ETradeBoxType? tradeBoxType)
            : this(assetName, location)
        {
            TradeBoxType = tradeBoxType;
        }

        public string AssetName { get; set; }
        public ETradeBoxType? TradeBoxType { get; set; }
        public EWindowViewMode Location { get; set; }
    }
}
