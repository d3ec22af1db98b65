/*
 * Two ways an option's end is set: fixed duration (0) or fixed expiration (1).
 */
namespace Model
{
    public enum EDurationType
    {
        FixedDuration = 0,
        FixedExpiration = 1
    }
}
