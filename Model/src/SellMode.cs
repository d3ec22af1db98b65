/*
 * Selling style: the default flow or a one-click sale.
 */
namespace Model
{
    public enum SellMode
    {
        Default,
        OneClick
    }
}
