/*
 * Result of a sell request, holding only an error code and message.
 */
namespace Model
{
    using System;

    public class SellResponse : ResponseData
    {
        /// <summary>
        /// Each access returns a fresh instance.
        /// </summary>
        public static SellResponse Success => new SellResponse(0, String.Empty);
        public static SellResponse GeneralError => new SellResponse(-1, "General Error");

        public SellResponse()
        {
        }
        public SellResponse(int errCode, string errMessage) : base(errCode, errMessage)
        {
        }
    }
}
