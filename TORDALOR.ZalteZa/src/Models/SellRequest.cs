/*
 * Sells an existing trade action, picked by its ID, at sellPrice.
 */
namespace TORDALOR.ZalteZa.Models
{
    public class SellRequest : ClientRequestBase
    {
        public decimal sellPrice { get; set; }
        public int tradeActionID { get; set; }
    }
}
