/*
 * Request for a reported issue, carrying user and operator identity, an email body, and files
 * mapped from string keys to raw bytes; files starts null.
 */
using System;
using System.Collections.Generic;

namespace Model.Requests
{
    public class SendUserReportedIssueRequest
    {
        public string userName { get; set; }
        public Dictionary<string, Byte[]> files { get; set; }
        public string operatorName { get; set; }
        public Guid operatorID { get; set; }
        public string EmailNotificationBody { get; set; }
    }
}
