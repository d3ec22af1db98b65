/*
 * Report query for one user; a null date leaves that bound unset.
 */
using System;

namespace Model
{
    public class ReportProperties
    {
        public UserIdentification User { get; set; }
        public DateTime? FromDate { get; set; }
        public DateTime? ToDate { get; set; }
    }
}
