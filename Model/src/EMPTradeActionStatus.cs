/*
 * Lifecycle states of a trade action, with Unknown as the zero default.
 */
namespace Model
{
    public enum EMPTradeActionStatus
    {
        Unknown,
        Opened,
        Closed,
        Canceled,
        Sold
    }
}
