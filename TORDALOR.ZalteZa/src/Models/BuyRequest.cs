/*
 * Carries the fields of a buy trade, adding strike, investment amount, lot figures, option
 * identifiers and trade action type to the sessionID inherited from ClientRequestBase.
 */
namespace TORDALOR.ZalteZa.Models
{
    public class BuyRequest : ClientRequestBase
    {
        public decimal additionalStrike { get; set; }
        public decimal amount { get; set; }
        public int clientType { get; set; }
        public decimal lotAmount { get; set; }
        public double lotSize { get; set; }
        public decimal lotPremium { get; set; }
        public int optionInstanceID { get; set; }
        public int optionType { get; set; }
        public decimal strike { get; set; }
        public int subOptionInstanceID { get; set; }
        public int tradeActionType { get; set; }
    }
}
