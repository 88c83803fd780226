/*
 * Turns the configured deploy path into a URL prefix, so "acme" gives "/acme" while an empty or
 * whitespace path gives an empty string, and callers can always concatenate the result.
 */
using HelpDesk.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace HelpDesk.Web.Extensions
{
	public static class DeployPathExtensions
	{
		public static string GetAccountDeployPath(this HttpRequest request)
		{
			IHelpDeskAppConfig appConfig =
				request.HttpContext.RequestServices.GetService<IHelpDeskAppConfig>();

			if (!string.IsNullOrWhiteSpace(appConfig.DeployPath))
			{
				return "/" + appConfig.DeployPath;
			}
			return string.Empty;
		}
	}
}
