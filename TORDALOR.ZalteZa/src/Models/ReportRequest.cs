/*
 * Asks for a named report with chosen columns, filters, sorting, and paging through skip and top.
 */
namespace TORDALOR.ZalteZa.Models
{
    public class ReportRequest : ClientRequestBase
    {
        public string[] columns {get; set; }
        public ReportFilter[] filters {get; set; }
        public string reportName {get; set; }
        /// <summary>
        /// Both paging values are nullable, so either can be left unset.
        /// </summary>
        public int? skip {get; set; }
        public string sortColumn {get; set; }
        public string sortDirection {get; set; }
        public int? top { get; set; }
    }

    /// <summary>
    /// One filter condition: a column, an operator string and a value of any type.
    /// </summary>
    public class ReportFilter
    {
        public string filterColumn { get; set; }
        public string filterOperator { get; set; }
        public object filterValue { get; set; }
    }
}
