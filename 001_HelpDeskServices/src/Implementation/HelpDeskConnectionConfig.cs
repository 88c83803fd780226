/*
 * Settable holder for the two connection settings, with no reading or validation.
 */
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.Implementation
{
    public class HelpDeskConnectionConfig : IHelpDeskConnectionConfig
    {
        public string TpUrl { get; set; }
        public string TpAuthToken { get; set; }
    }
}
