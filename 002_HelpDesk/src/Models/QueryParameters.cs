/*
 * Carries filter, sort and paging values. A null Take or Skip means the value was not given.
 */
namespace HelpDesk.Models
{
    public class QueryParameters
    {
        public string Where { get; set; }
        public string OrderBy { get; set; }
        public int? Take { get; set; }
        public int? Skip { get; set; }
    }
}
