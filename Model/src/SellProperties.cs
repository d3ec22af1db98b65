/*
 * Sell request: user identity, the trade action's id and the sell price.
 */
namespace Model
{
    public class SellProperties
    {
        public UserIdentification User { get; set; }

        public int TradeActionID { get; set; }

        public double SellPrice { get; set; }
    }
}
