/*
 * Search filter grouping child filters under the type string "or".
 */
using System.Collections.Generic;

namespace HelpDesk.Services.Dto.Search
{
    public class OrFilter : IFilter
    {
        public IEnumerable<IFilter> Filters { get; set; }

        public string Type => "or";
    }
}
