/*
 * Search filter listing project ids, with the type string "project".
 */
namespace HelpDesk.Services.Dto.Search
{
    public class ProjectFilter : IFilter
    {
        public int[] Ids { get; set; }
        public string Type => "project";
    }
}
