/*
 * Serves one help desk configuration for all accounts. The first Get builds it from the injected
 * configuration and caches it, each Get returns a fresh copy, and Save writes JSON to disk and
 * replaces the cache.
 */
using System;
using System.IO;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using Newtonsoft.Json;

namespace HelpDesk.Services.Implementation {
	public class OnSiteConfigRepository : IConfigRepository {
		private readonly IConfiguration _configuration;
		/// <summary>
		/// Filled lazily by Get or replaced by Save; Get never hands it out directly.
		/// </summary>
		private IHelpDeskConfig _config;

		public OnSiteConfigRepository(IConfiguration configuration) {
			_configuration = configuration;
		}

		public IHelpDeskConfig Get() {
			_config = _config ?? new HelpDeskConfig(_configuration);
			return Clone(_config);
		}

		/// <summary>
		/// The account name is ignored, so every account gets the same configuration.
		/// </summary>
		public IHelpDeskConfig Get(string accountName) {
			return Get();
		}

		private IHelpDeskConfig Clone(IHelpDeskConfig config) {
			return new InMemoryConfig {
				IsGlobal = config.IsGlobal,
				IsGuestAllowed = config.IsGuestAllowed,
				IsRegistrationAllowed = config.IsRegistrationAllowed,
				WebmasterLocation = config.WebmasterLocation,
				TpUrl = config.TpUrl,
				TpAuthToken = config.TpAuthToken,
				CustomFieldsPerProcess = config.CustomFieldsPerProcess,
				CustomFields = config.CustomFields,
				DeployPath = config.DeployPath,
				PortalName = config.PortalName,
				LogoFileName = config.LogoFileName,
				Theme = config.Theme
			};
		}

		public void Save(IHelpDeskConfig config, string account = null) {
			if (config == null) {
				throw new ArgumentNullException(nameof(config));
			}
			// File.Create truncates any existing file, and the relative path resolves against the
			// working directory.
			using (var file = new StreamWriter(System.IO.File.Create("data/config.json"))) {
				file.WriteLine(JsonConvert.SerializeObject(config, Formatting.Indented));
			}
			// Later Get calls copy this saved object instead of rebuilding from configuration.
			_config = config;
		}
	}
}
