/*
 * Seven trade box kinds, optionally recorded per asset in AssetsGraphLocation.
 */
namespace Model
{
    public enum ETradeBoxType
    {
        HighLow,
        NewHighLow,
        RangeHighLow,
        OneTouch,
        OnDemand,
        Spread,
        SpreadOOD
    }
}
