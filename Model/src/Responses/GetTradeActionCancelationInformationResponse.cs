/*
 * Data-contract response telling whether a trade action can be cancelled, what cancelling costs
 * and until when, plus the inherited error code and message. Every payload member skips default
 * values, so false, a zero fee and a null time are all left out of the serialized form.
 */
using System.Runtime.Serialization;

namespace Model.Responses
{
    [DataContract(Namespace = Constants.SchemaDotNet, Name = "GetTradeActionCancelationInformationResponse")]
    public class GetTradeActionCancelationInformationResponse : ResponseData
    {
        /// <summary>
        /// určuje, či sa trade action dá stornovať
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool IsCancellable { get; set; }
        /// <summary>
        /// Cena za storno obchodu
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public decimal CancellationFee { get; set; }
        /// <summary>
        /// Signál sa dá stornovať do daného momentu
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public string CancellableUntil { get; set; }


        /// <summary>
        /// Returns a new instance with code 0 and an empty message on every read, ready for the
        /// caller to fill in the cancellation fields.
        /// </summary>
        public static GetTradeActionCancelationInformationResponse Success { get { return new GetTradeActionCancelationInformationResponse(0, string.Empty); } }
        /// <summary>
        /// Returns a new instance with code -1 and "General Error" on every read.
        /// </summary>
        public static GetTradeActionCancelationInformationResponse GeneralError { get { return new GetTradeActionCancelationInformationResponse(-1, "General Error"); } }

        public GetTradeActionCancelationInformationResponse() : base() { }

        public GetTradeActionCancelationInformationResponse(int errCode, string errMessage) : base(errCode, errMessage) { }
    }
}
