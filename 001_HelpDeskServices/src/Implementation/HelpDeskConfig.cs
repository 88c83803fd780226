/*
 * Exposes application and connection settings by reading each one from the injected configuration
 * on every property access, so nothing is cached and a changed source shows up on the next read.
 * Flags pass false as the second argument to GetBoolean. The per-process custom fields are bound
 * from a configuration section and rekeyed by integer.
 */
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System.Linq;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.Implementation
{
    public class HelpDeskConfig : IHelpDeskConfig, IHelpDeskAppConfig, IHelpDeskConnectionConfig
    {
        private readonly Interfaces.IConfiguration _config;

        public HelpDeskConfig(Interfaces.IConfiguration config)
        {
            _config = config;
        }

        public string TpUrl => _config.Get("tpUrl");
        public string TpAuthToken => _config.Get("tpAuthToken");
        public bool IsGlobal => _config.GetBoolean("isGlobal", false);
        public bool IsGuestAllowed => _config.GetBoolean("isGuestAllowed", false);
        public bool IsRegistrationAllowed => _config.GetBoolean("isRegistrationAllowed", false);
        public string WebmasterLocation => _config.Get("webmasterLocation");
        public string AssetsUrl => _config.Get("assetsUrl");
        public string AssetsHash => _config.Get("assetsHash");
        public string PortalName => _config.Get("portalName");
        public string DeployPath => _config.Get("deployPath");
        public string CustomFields => _config.Get("customFields");

        public Dictionary<int, string> CustomFieldsPerProcess
        {
            get
            {
                // A missing or childless section yields an empty dictionary without any binding.
                if (!_config.GetSection("CustomFieldsPerProcess").GetChildren().Any())
                {
                    return new Dictionary<int, string>();
                }
                var sectionDictionary = new Dictionary<string, string>();
                _config.GetSection("CustomFieldsPerProcess").Bind(sectionDictionary);
                // Each key must parse as an integer or int.Parse throws FormatException; for
                // example, child "3" with value "x" becomes {3: "x"}.
                return sectionDictionary.ToDictionary(key => int.Parse(key.Key), val => val.Value);
            }
        }
        public string LogoFileName => _config.Get("logoFileName");
        public string Theme => _config.Get("theme");
    }
}
