/*
 * Search filter listing team ids plus a no-team flag, typed "team".
 */
namespace HelpDesk.Services.Dto.Search
{
    public class TeamFilter : IFilter
    {
        public int[] Ids { get; set; }
        public bool NoTeam { get; set; }
        public string Type => "team";
    }
}
