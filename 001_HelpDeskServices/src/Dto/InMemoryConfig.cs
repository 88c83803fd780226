/*
 * Implements IHelpDeskConfig with plain settable properties, so one object serves as both
 * IHelpDeskAppConfig and IHelpDeskConnectionConfig. ApplyCustomFieldsFilterUseCase reads
 * CustomFields as a list of field names joined by a separator. It reads CustomFieldsPerProcess as
 * per-process-id lists that replace that setting.
 */
using System.Collections.Generic;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.Dto
{
    /// <summary>
    /// The settable config, saved as JSON.
    /// </summary>
    public class InMemoryConfig : IHelpDeskConfig
    {
        public bool IsGlobal { get; set; }
        public bool IsGuestAllowed { get; set; }
        public bool IsRegistrationAllowed { get; set; }
        public string WebmasterLocation { get; set; }
        public string DeployPath { get; set; }
        public string PortalName { get; set; }
        public string CustomFields { get; set; }
        public string LogoFileName { get; set; }
        public string Theme { get; set; }
        public Dictionary<int, string> CustomFieldsPerProcess { get; set; }
        public string TpUrl { get; set; }
        public string TpAuthToken { get; set; }
    }
}
