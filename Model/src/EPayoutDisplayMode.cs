/*
 * Whether payouts are shown as a percentage or as a fixed point value.
 */
namespace Model
{
    public enum EPayoutDisplayMode
    {
        Percentage,
        FixedPoint
    }
}
