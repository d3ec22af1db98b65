/*
 * Result of a signal subscription query: the user's subscriptions plus an error code and message.
 */
namespace Model
{
    using System.Collections.Generic;

    public class SignalSubscriptionResponse : ResponseData
    {
        public SignalSubscriptionResponse() : base(0, string.Empty)
        {
        }

        public SignalSubscriptionResponse(int errCode, string errMessage) : base(errCode, errMessage)
        {
        }

        public List<UserSignalSubscriptionData> Subscriptions { get; set; }

        /// <summary>
        /// A static readonly field created once, so every reader gets the same object, including
        /// its Subscriptions list.
        /// </summary>
        public static readonly SignalSubscriptionResponse GeneralError = new SignalSubscriptionResponse(-1, "General error");
    }
}
