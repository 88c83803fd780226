/*
 * Search result entity carrying an optional integer id, null when absent.
 */
namespace HelpDesk.Services.Dto.Search
{
    public class Entity : IdHolder
    {
        public int? Id { get; set; }
    }
}
