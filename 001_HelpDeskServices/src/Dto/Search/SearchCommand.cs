/*
 * Search request body: the text, one root filter, a highlight flag and optional paging counts.
 */
namespace HelpDesk.Services.Dto.Search
{
    public class SearchCommand
    {
        public string SearchString { get; set; }
        public IFilter Filter { get; set; }
        public bool Highlight { get; set; }
        public int? Skip { get; set; }
        public int? Take { get; set; }
    }
}
