/*
 * Result of a logout request, made up only of an error code and message.
 */
namespace Model
{
    using System;
    public class LogoutResponse : ResponseData
    {
        /// <summary>
        /// Code 0 with an empty message; each access builds a new instance.
        /// </summary>
        public static LogoutResponse Success => new LogoutResponse(0, String.Empty);
        public static LogoutResponse GeneralError => new LogoutResponse(-1, "General Error");

        public LogoutResponse()
        {
        }

        public LogoutResponse(int errCode, string errMessage) : base(errCode, errMessage)
        {
        }
    }
}
