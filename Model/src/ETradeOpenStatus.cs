/*
 * Open-state values for trades: opened, closed, displayed or sold.
 */
namespace Model
{
    public enum ETradeOpenStatus
    {
        Opened,
        Closed,
        Displayed,
        Sold
    }
}
