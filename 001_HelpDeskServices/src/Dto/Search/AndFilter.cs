/*
 * Search filter that groups child filters under the type string "and".
 */
using System.Collections.Generic;

namespace HelpDesk.Services.Dto.Search
{
    public class AndFilter : IFilter
    {
        public IEnumerable<IFilter> Filters { get; set; }
        public string Type => "and";
    }
}
