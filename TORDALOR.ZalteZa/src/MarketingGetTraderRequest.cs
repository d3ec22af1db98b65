/*
 * Carries a signed marketing query for one user and currency, with campaignName starting at a
 * preset value.
 */
namespace TORDALOR.ZalteZa
{
    public class MarketingGetTraderRequest
    {
        public string operatorName;
        public string timestamp;
        public string signature;
        public string userName;
        public string currency;
        public string campaignName = "VIP Club";
    }
}
