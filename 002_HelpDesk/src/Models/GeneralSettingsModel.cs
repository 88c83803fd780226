/*
 * Holds general portal settings as edited in a form: access flags, portal name, logo file name and
 * theme. WebmasterLocation is the only field that must be present.
 */
using System.ComponentModel.DataAnnotations;

namespace HelpDesk.Models
{
    public class GeneralSettingsModel
    {
        public bool IsGlobal { get; set; }
        public bool IsGuestAllowed { get; set; }
        public bool IsRegistrationAllowed { get; set; }
        [Required(ErrorMessage = "Emergency contact is required")]
        public string WebmasterLocation { get; set; }
        public string PortalName { get; set; }
        public string LogoFileName { get; set; }
        public string Theme { get; set; }
    }
}
