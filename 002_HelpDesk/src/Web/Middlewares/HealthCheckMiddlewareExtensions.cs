/*
 * Adds a /health branch that ends the pipeline with status 200 and an empty body, and logs each
 * probe at debug level under the Health category. StartupLogs separately drops log events whose
 * RequestPath property is /health.
 */
using HelpDesk.Web;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Threading.Tasks;

namespace HelpDesk.Web.Middlewares
{
	public static class HealthCheckMiddlewareExtensions
	{
		public static void UseHealthCheck(this IApplicationBuilder app)
		{
			app.Map("/health", HandleHealthCheck);
		}

		private static void HandleHealthCheck(IApplicationBuilder app)
		{
			app.Run(context =>
			{
				ILogger logger = context.RequestServices.GetService<ILoggerFactory>().CreateLogger("Health");

				logger.LogDebug("Health probe was executed successfully");

				context.Response.StatusCode = 200;

				return Task.CompletedTask;
			});
		}
	}
}
