/*
 * Trader profile and limits, with the same name, currency, lot and investment fields that
 * LoginResponse carries, plus the user name.
 */
namespace Model
{
    public class UserDetails
    {
        public string UserName { get; set; }
        public string CurrencyText { get; set; }
        public string CurrencySymbol { get; set; }
        public string TraderFirstName { get; set; }
        public string TraderLastName { get; set; }
        public double LotAmount { get; set; }
        public int MaxInvestmentAmount { get; set; }
        public int MinInvestmentAmount { get; set; }
        public int InvestmentIntervalAmount { get; set; }
    }
}
