/*
 * Data-contract response that reports whether an operator site is active, next to the inherited
 * error code and message.
 */
using System.Runtime.Serialization;

namespace Model.Responses
{
    [DataContract(Namespace = Constants.SchemaDotNet, Name = "GetOperatorSiteStateResponse")]
    public class GetOperatorSiteStateResponse : ResponseData
    {
        /// <summary>
        /// Because default values are not emitted, false is left out of the serialized form, and a
        /// missing member deserializes as false.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool isActive { get; set; }

        public GetOperatorSiteStateResponse() : base() { }

        public GetOperatorSiteStateResponse(int errCode, string errMessage) : base(errCode, errMessage) { }

        /// <summary>
        /// Built anew with code -1 on every read.
        /// </summary>
        public static GetOperatorSiteStateResponse GeneralError
        {
            get
            {
                return new GetOperatorSiteStateResponse(-1, "General Error");
            }
        }
    }
}
