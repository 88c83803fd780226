/*
 * Adapts the framework configuration to the service layer's IConfiguration, reading values by key
 * and parsing booleans and integers with a fallback default.
 */
using HelpDesk.Services.Interfaces;

using Microsoft.Extensions.Configuration;


namespace HelpDesk.Web.Mvc
{
	public class ConfigurationDecorator : HelpDesk.Services.Interfaces.IConfiguration
	{
		private readonly Microsoft.Extensions.Configuration.IConfiguration _config;

		public ConfigurationDecorator(Microsoft.Extensions.Configuration.IConfiguration config)
		{
			this._config = config;
		}

		public string Get(string key)
		{
			return this._config.GetSection(key).Value;
		}

		public bool GetBoolean(string key, bool defaultValue)
		{
			// A missing key or empty value returns defaultValue. Anything else goes to bool.Parse,
			// so "True" gives true and "yes" throws FormatException.
			string value = Get(key);

			if (!string.IsNullOrEmpty(value))
			{
				return bool.Parse(value);
			}

			return defaultValue;
		}

		public int GetNumber(string key, int defaultValue)
		{
			// As in GetBoolean, a missing or empty value yields defaultValue; otherwise int.Parse
			// runs, which throws on "12a" or on a value outside the int range.
			string value = Get(key);

			if (!string.IsNullOrEmpty(value))
			{
				return int.Parse(value);
			}

			return defaultValue;
		}

		public Microsoft.Extensions.Configuration.IConfiguration GetSection(string key)
		{
			return this._config.GetSection(key);
		}
	}
}
