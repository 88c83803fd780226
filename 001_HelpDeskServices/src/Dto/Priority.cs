/*
 * A request priority, named Priorities in v1 and priorities in v2, with its Importance and default
 * flag.
 */
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.Dto
{
    [ApiName("Priorities", "priorities")]
    public class Priority : IdHolder
    {
        public string Name { get; set; }
        public int? Importance { get; set; }
        public bool? IsDefault { get; set; }
    }
}
