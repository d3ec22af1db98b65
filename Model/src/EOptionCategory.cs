/*
 * Asset categories of an option, carried as OptionData.OptionCategory.
 */
namespace Model
{
    public enum EOptionCategory
    {
        Forex,
        Indices,
        Coommodities,
        Stocks
    }
}
