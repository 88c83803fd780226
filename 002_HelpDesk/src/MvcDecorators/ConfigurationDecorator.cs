/*
 * Adapts the framework configuration to the application's own configuration interface, reading raw
 * values by key and parsing them into booleans or integers with caller-supplied defaults.
 */
using Microsoft.Extensions.Configuration;

namespace HelpDesk.MvcDecorators
{
	public class ConfigurationDecorator : Services.Interfaces.IConfiguration
	{
		private readonly IConfiguration _config;
		public ConfigurationDecorator(IConfiguration config)
		{
			_config = config;
		}

		public string Get(string key)
		{
			return _config.GetSection(key).Value;
		}

		public bool GetBoolean(string key, bool defaultValue)
		{
			var config = Get(key);
			// Missing or empty values yield defaultValue; other text must parse, so "yes" throws
			// FormatException.
			return !string.IsNullOrEmpty(config) ? bool.Parse(config) : defaultValue;
		}

		public int GetNumber(string key, int defaultValue)
		{
			var config = Get(key);
			return !string.IsNullOrEmpty(config) ? int.Parse(config) : defaultValue;
		}

		public IConfiguration GetSection(string key)
		{
			return _config.GetSection(key);
		}
	}
}
