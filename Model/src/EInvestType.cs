/*
 * Trade direction, with Up as 0 and Down as 1; it is carried as BuyProperties.InvestType.
 */
namespace Model
{
    public enum EInvestType
    {
        Up = 0,
        Down = 1
    }
}
