/*
 * Data-contract response with no payload of its own, which reports the result of cancelling a
 * trade action only through the error code and message inherited from ResponseData.
 */
using System.Runtime.Serialization;

namespace Model.Responses
{
    [DataContract(Namespace = Constants.SchemaDotNet, Name = "CancelTradeActionResponse")]
    public class CancelTradeActionResponse : ResponseData
    {
        public CancelTradeActionResponse() : base() { }

        public CancelTradeActionResponse(int errCode, string errMessage) : base(errCode, errMessage) { }

        /// <summary>
        /// Returns a fresh instance with code -1 on every read.
        /// </summary>
        public static CancelTradeActionResponse GeneralError
        {
            get
            {
                return new CancelTradeActionResponse(-1, "General Error");
            }
        }
    }
}
