/*
 * Options for a list query: the selected fields, the filter, the sort order, and paging by Skip
 * and Take.
 */
namespace HelpDesk.Services.Dto
{
    public class QueryParameters
    {
        public string Select { get; set; }
        public string Where { get; set; }
        public string OrderBy { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }
    }
}
