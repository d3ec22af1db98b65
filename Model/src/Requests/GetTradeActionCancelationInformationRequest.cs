/*
 * Request pairing a trade action id with a session id string.
 */
namespace Model.Requests
{
    public class GetTradeActionCancelationInformationRequest
    {
        public int tradeActionID { get; set; }
        public string sessionID { get; set; }
    }
}
