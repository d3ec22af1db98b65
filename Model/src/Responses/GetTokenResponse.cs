/*
 * Data-contract response that carries a token string with the inherited error code and message.
 */
using System.Runtime.Serialization;

namespace Model.Responses
{
    [DataContract(Namespace = Constants.SchemaDotNet, Name = "GetTokenResponse")]
    public class GetTokenResponse : ResponseData
    {
        /// <summary>
        /// A null token is omitted from the serialized output.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string token { get; set; }

        /// <summary>
        /// Success and GeneralError each return a new instance on every read, with code 0 and an
        /// empty message or code -1 and "General Error", and the caller then sets token.
        /// </summary>
        public static GetTokenResponse Success { get { return new GetTokenResponse(0, string.Empty); } }
        public static GetTokenResponse GeneralError { get { return new GetTokenResponse(-1, "General Error"); } }

        public GetTokenResponse() : base() { }

        public GetTokenResponse(int errCode, string errMessage) : base(errCode, errMessage) { }
    }
}
