/*
 * Carries VIP marketing data (a status string and two point counts) in a data-contract response
 * whose error code and message come from ResponseData.
 */
using System.Runtime.Serialization;

namespace Model
{
    [DataContract(Namespace = Constants.SchemaDotNet, Name = "MarketingResponse")]
    public class MarketingResponse : ResponseData
    {
        /// <summary>
        /// With EmitDefaultValue false, a null status or a zero point value is left out of the
        /// serialized output.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string VipStatus { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int VipPoints { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public int VipTotalPoints { get; set; }

        public MarketingResponse() : base() { }

        public MarketingResponse(int errCode, string errMessage) : base(errCode, errMessage) { }


        /// <summary>
        /// Each read builds a new instance with code -1 and "General Error", so one caller's
        /// changes never reach another's.
        /// </summary>
        public static MarketingResponse GeneralError
        {
            get
            {
                return new MarketingResponse(-1, "General Error");
            }
        }
    }
}
