/*
 * Holds portal configuration settings as plain data. The three flags are nullable, so each can be
 * absent as well as true or false.
 */
namespace HelpDesk.Services.Dto
{
    public class ConfigDto
    {
        public bool? IsGlobal { get; set; }

        public bool? IsGuestAllowed { get; set; }

        public bool? IsRegistrationAllowed { get; set; }

        public string WebmasterLocation { get; set; }

        public string PortalName { get; set; }

        public string TpUrl { get; set; }

        public string TpAuthToken { get; set; }

        public string LogoFileName { get; set; }

        public string DeployPath { get; set; }
    }
}
