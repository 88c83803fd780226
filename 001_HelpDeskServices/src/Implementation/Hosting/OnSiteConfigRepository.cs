/*
 * Serves one configuration for the whole site. It is built once from application configuration,
 * handed out as copies, and replaced on save by writing data/config.json. The account name is
 * ignored by every method.
 */
using System.IO;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using Newtonsoft.Json;

namespace HelpDesk.Services.Implementation.Hosting
{
    public class OnSiteConfigRepository : IConfigRepository
    {
        private readonly IConfiguration _configuration;
        
        private IHelpDeskConfig _config;

        public OnSiteConfigRepository(IConfiguration configuration)
        {
            _configuration = configuration;
        }
        
        public IHelpDeskConfig Get()
        {
            // Built lazily on the first Get and kept until Save replaces it.
            _config = _config ?? new HelpDeskConfig(_configuration);
            return Clone(_config);
        }

        public IHelpDeskConfig Get(string accountName)
        {
            return Get();
        }

        /// <summary>
        /// Copies each property onto a new InMemoryConfig, so setting properties on a returned
        /// config leaves the held one unchanged.
        /// </summary>
        private IHelpDeskConfig Clone(IHelpDeskConfig config)
        {
            return new InMemoryConfig
            {
                IsGlobal = config.IsGlobal,
                IsGuestAllowed = config.IsGuestAllowed,
                IsRegistrationAllowed = config.IsRegistrationAllowed,
                UseOpenIdConnect = config.UseOpenIdConnect,
                CustomFields = config.CustomFields,
                CustomFieldsPerProcess = config.CustomFieldsPerProcess,
                DeployPath = config.DeployPath,
                Language = config.Language,
                LogoFileName = config.LogoFileName,
                PortalName = config.PortalName,
                Theme = config.Theme,
                TpUrl = config.TpUrl,
                TpAuthToken = config.TpAuthToken,
                WebmasterLocation = config.WebmasterLocation
            };
        }

        public void Save(IHelpDeskConfig config, string account = null)
        {
            if (config == null)
            {
                throw new System.ArgumentNullException("config");
            }
            // File.Create overwrites an existing file, and the path is relative to the working
            // directory.
            using (var writer = new StreamWriter(System.IO.File.Create("data/config.json")))
            {
                writer.WriteLine(JsonConvert.SerializeObject(config, Formatting.Indented));
            }
            // Later Gets copy from the saved object itself rather than re-reading the file.
            _config = config;
        }
    }
}
