/*
 * Carries one purchase request: the user's session identity, the option and its direction, the
 * amount, strike values, and optional suboption and lot fields.
 */
namespace Model
{
    public class BuyProperties
    {
        public UserIdentification User { get; set; }

        public int OptionID { get; set; }

        public EInvestType InvestType { get; set; }

        public decimal Amount { get; set; }

        public int OptionType { get; set; }

        public decimal Strike { get; set; }

        public decimal AdditionalStrike { get; set; }

        public int? SuboptionId { get; set; }

        public int? LotAmount { get; set; }

        public double LotSize { get; set; }
    }
}
