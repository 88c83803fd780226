/*
 * The base for records with an optional integer Id; PullId copies the Id, and SelectValues skips
 * ids that are unset.
 */
namespace HelpDesk.Services.Dto
{
    public class IdHolder
    {
        public int? Id { get; set; }
    }
}
