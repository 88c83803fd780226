/*
 * Adds checks on the hosting environment's name, telling whether the app runs in the OnDemand or
 * the LocalOnDemand environment.
 */
using Microsoft.AspNetCore.Hosting;

namespace HelpDesk.Extensions
{
    public static class HostingEnvironmentExtensions
    {
        public static bool IsOnDemand(this IHostingEnvironment env)
        {
            return env.IsEnvironment("OnDemand");
        }

        public static bool IsLocalOnDemand(this IHostingEnvironment env)
        {
            return env.IsEnvironment("LocalOnDemand");
        }
    }
}
