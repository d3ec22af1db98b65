/*
 * Holds a report reply in which each result row is a string-keyed dictionary, alongside a summary
 * dictionary, the sort column and direction, and totalRows.
 */
using System.Collections.Generic;


namespace TORDALOR.ZalteZa.Models
{
    public class ReportResponse
    {
        #region Properties

        public string reportName { get; set; }
        public Dictionary<string, object>[] results { get; set; }
        public string sortColumn { get; set; }
        public string sortDirection { get; set; }
        public Dictionary<string, object> summary { get; set; }
        public int totalRows { get; set; }

        #endregion

    }
}
