/*
 * Request to cancel a trade action by id with a decimal fee; the client date and time are sent as
 * an unparsed string.
 */
namespace Model.Requests
{
    public class CancelTradeActionRequest
    {
        public int  tradeActionID{ get; set; }
        public decimal  cancellationFee{ get; set; }
        public string  clientDateTime { get; set; }
        public string sessionID { get; set; }
    }
}
