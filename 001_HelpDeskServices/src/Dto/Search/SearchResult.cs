/*
 * Shapes of a search response: a list of hits, each wrapping an entity, plus engine and handling
 * timings and a timed-out flag.
 */
using System.Collections.Generic;

namespace HelpDesk.Services.Dto.Search
{
    public class SearchDiagnosticInfo
    {
        public int EngineSearchTookInMs { get; set; }
        public int CommandHandlingTookInMs { get; set; }
        public bool TimedOut { get; set; }
    }

    public class SearchHit
    {
        public Entity Entity { get; set; }
    }

    public class SearchResult
    {
        public SearchDiagnosticInfo DiagnosticInfo { get; set; }
        public List<SearchHit> Hits { get; set; }
    }
}
