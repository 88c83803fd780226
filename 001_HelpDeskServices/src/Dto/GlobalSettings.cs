/*
 * Tracker-wide settings, named GlobalSettings in v1 and globalSettings in v2, including the flags
 * for notifying requesters.
 */
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.Dto
{
    [ApiName("GlobalSettings", "globalSettings")]
    public class GlobalSettings : IdHolder
    {
        public string AppHostAndPath { get; set; }
        public bool? NotifyRequester { get; set; }
        public bool? NotifyAutoCreatedRequester { get; set; }
    }
}
