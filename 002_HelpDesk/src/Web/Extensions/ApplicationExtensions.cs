/*
 * Reads the informational version attribute of the entry assembly and returns its text, which the
 * /version endpoint serves.
 */
using System.Reflection;

namespace HelpDesk.Web.Extensions
{
	public static class ApplicationExtensions
	{
		public static string GetApplicationVersion()
		{
			Assembly assembly = Assembly.GetEntryAssembly();

			AssemblyInformationalVersionAttribute versionAttr = assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>();

			return versionAttr.InformationalVersion;
		}
	}
}
