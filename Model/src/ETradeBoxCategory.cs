/*
 * Trade box filter categories: favorites, all, four asset groups, or none.
 */
namespace Model
{
    public enum ETradeBoxCategory
    {
        Favorite,
        All,
        Forex,
        Indices,
        Commodities,
        Stocks,
        None
    }
}
