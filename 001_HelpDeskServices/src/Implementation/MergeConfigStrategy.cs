/*
 * Produces new configuration objects from an existing one, either by overlaying a partial set of
 * changes or by copying and then setting one property through reflection. Results are new
 * InMemoryConfig instances, except that diff itself is returned when there is no current config.
 */
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using System.Reflection;

namespace HelpDesk.Services.Implementation
{
    public class MergeConfigStrategy
    {
        public virtual IHelpDeskConfig GetNewWithChanges(IHelpDeskConfig currentConfig, IHelpDeskConfig diff)
        {
            if (currentConfig == null)
            {
                // Without a current config, the diff object is returned as is rather than copied.
                return diff;
            }
            // The three flags always come from diff because a bool cannot be null, while each
            // reference value falls back to current only when diff's is null; an empty string
            // still overrides. For example, a diff TpUrl of null and a current value of "a" give
            // "a".
            return new InMemoryConfig
            {
                IsGlobal = diff.IsGlobal
                    , IsGuestAllowed = diff.IsGuestAllowed
                    , IsRegistrationAllowed = diff.IsRegistrationAllowed
                    , TpAuthToken = diff.TpAuthToken ?? currentConfig.TpAuthToken
                    , TpUrl = diff.TpUrl ?? currentConfig.TpUrl
                    , WebmasterLocation = diff.WebmasterLocation ?? currentConfig.WebmasterLocation
                    , CustomFieldsPerProcess = diff.CustomFieldsPerProcess ?? currentConfig.CustomFieldsPerProcess
                    , PortalName = diff.PortalName ?? currentConfig.PortalName
                    , LogoFileName = diff.LogoFileName ?? currentConfig.LogoFileName
                    , DeployPath = diff.DeployPath ?? currentConfig.DeployPath
                    , Theme = diff.Theme ?? currentConfig.Theme
            };
        }

        public virtual IHelpDeskConfig GetNewWithUpdatedField(IHelpDeskConfig current, PropertyInfo field, object newValue)
        {
            var newConfig = CloneCurrent(current);
            // field must be a settable property that applies to InMemoryConfig, or reflection
            // throws.
            field.SetValue(newConfig, newValue);
            return newConfig;
        }

        private InMemoryConfig CloneCurrent(IHelpDeskConfig current)
        {
            // CustomFieldsPerProcess receives the dictionary reference that current returns, not
            // an entry-by-entry copy.
            return new InMemoryConfig
            {
                IsGlobal = current.IsGlobal
                , IsGuestAllowed = current.IsGuestAllowed
                , IsRegistrationAllowed = current.IsRegistrationAllowed
                , TpAuthToken = current.TpAuthToken
                , TpUrl = current.TpUrl
                , WebmasterLocation = current.WebmasterLocation
                , CustomFieldsPerProcess = current.CustomFieldsPerProcess
                , PortalName = current.PortalName
                , LogoFileName = current.LogoFileName
                , DeployPath = current.DeployPath
                , Theme = current.Theme

            };
        }
    }
}
