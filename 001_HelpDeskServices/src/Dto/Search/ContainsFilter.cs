/*
 * Search filter naming one field and a list of values, typed "contains".
 */
namespace HelpDesk.Services.Dto.Search
{
    public class ContainsFilter : IFilter
    {
        public string Field { get; set; }
        public string[] Values { get; set; }

        public string Type => "contains";
    }
}
