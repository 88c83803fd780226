/*
 * Exposes infrastructure settings. Every getter except ApplicationRoot reads its key from the
 * injected configuration on each access, so nothing is cached here.
 */
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.Implementation {
	public class HelpDeskInfrastructureConfig : IHelpDeskInfrastructureConfig {
		private readonly IConfiguration _configuration;

		public HelpDeskInfrastructureConfig(IConfiguration configuration) {
			_configuration = configuration;
		}

		/// <summary>
		/// The only stored value; it stays null until a caller assigns it.
		/// </summary>
		public string ApplicationRoot { get; set; }
		public string AssetsUrl => _configuration.Get("assetsUrl");
		public string AssetsHash => _configuration.Get("assetsHash");
		public string CustomDomain => _configuration.Get("customDomain");
		public string StatsDHostUrl => _configuration.Get("statsDHostUrl");
		public int StatsDHostPort => _configuration.GetNumber("StatsDHostPort", -1);
	}
}
