/*
 * Models a marketing trader reply as a status, a timestamp, an array of error entries and one data
 * block of VIP fields.
 */
namespace TORDALOR.ZalteZa
{
    public class MarketingGetTraderResponse
    {
        public string timestamp;
        public string status;
        public MarketingGetTraderResponseError[] errors;
        public MarketingGetTraderResponseData data;
    }

    public class MarketingGetTraderResponseError
    {
        public int errorCode;
        public string description;
        /// <summary>
        /// Typed as object, so extra error detail of any shape can be held here and callers have to
        /// cast it.
        /// </summary>
        public object errorInfo; 
    }

    public class MarketingGetTraderResponseData
    {
        public string VipStatus;
        public int VipPoints;
        public int TotalVipPoints;
        public int StartPoint;
        public int EndPoint;
        public string MembershipPeriod;
    }
}
