/*
 * Read-only application settings: guest and registration flags, portal branding and deployment
 * strings, and custom field definitions given both as one string and keyed by integer.
 */
using System.Collections.Generic;

namespace HelpDesk.Services.Interfaces
{
    public interface IHelpDeskAppConfig
    {
        bool IsGlobal { get; }
        bool IsGuestAllowed { get; }
        bool IsRegistrationAllowed { get; }
        string WebmasterLocation { get; }
        string DeployPath { get; }
        string PortalName { get; }
        string CustomFields { get; }
        string LogoFileName { get; }
        string Theme { get; }
        Dictionary<int, string> CustomFieldsPerProcess { get; }
    }
}
