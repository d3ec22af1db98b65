/*
 * Result of a report request: report rows plus an error code and message.
 */
namespace Model
{
    using System;

    public class GetReportResponse : ResponseData
    {
        public static GetReportResponse GeneralError => new GetReportResponse(-1, "General Error");

        /// <summary>
        /// Starts with code 0 and an empty message.
        /// </summary>
        public GetReportResponse() : base(0, String.Empty)
        {
        }

        public GetReportResponse(int errCode, string errMessage) : base(errCode, errMessage)
        {
        }

        public ReportRow[] Rows { get; set; }
    }
}
