/*
 * How a signal subscription changed: added, removed or updated.
 */
namespace Model
{
    public enum SignalSubscriptionChangedType
    {
        Added,
        Removed,
        Updated
    }
}
