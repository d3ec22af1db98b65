/*
 * Result of sending a user-reported issue, with a success flag beside the error code and message.
 */
namespace Model.Responses
{
    public class SendUserReportedIssueResponse : ResponseData
    {
        public bool succes { get; set; }

        public SendUserReportedIssueResponse()
        {
        }

        public SendUserReportedIssueResponse(int errCode, string errMessage) : base(errCode, errMessage)
        {
        }

        /// <summary>
        /// Built anew on each access.
        /// </summary>
        public static SendUserReportedIssueResponse GeneralError => new SendUserReportedIssueResponse(-1, "General Error");
    }
}
