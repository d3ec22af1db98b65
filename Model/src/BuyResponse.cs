/*
 * Result of a buy request, carrying the trade action ID along with an error code and message.
 */
namespace Model
{
    using System;

    public class BuyResponse : ResponseData
    {
        public int TradeActionID { get; set; }
        /// <summary>
        /// Each access builds a new instance.
        /// </summary>
        public static BuyResponse Success => new BuyResponse(0, String.Empty);

        public static BuyResponse GeneralError => new BuyResponse(-1, "General Error");

        public BuyResponse()
        {
        }

        public BuyResponse(int errCode, string errMessage) : base(errCode, errMessage)
        {
        }

    }
}
