/*
 * Adds a branch that answers requests under /version by writing the entry assembly's informational
 * version as UTF-8 text. The branch ends the pipeline, so later middleware never sees these
 * requests.
 */
using HelpDesk.Web.Extensions;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System.Text;

namespace HelpDesk.Web.Middlewares
{
	public static class AppVersionMiddleware
	{
		public static IApplicationBuilder UseVersion(this IApplicationBuilder app)
		{
			return app.Map("/version", branch =>
			{
				branch.Run(async context =>
				{
					string version = ApplicationExtensions.GetApplicationVersion();

					byte[] content = Encoding.UTF8.GetBytes(version);

					await context.Response.Body.WriteAsync(content, 0, content.Length);
				});
			});
		}
	}
}
