/*
 * Base MVC controller: before each action it stores the resolved application root on the
 * infrastructure config taken from request services, and for non-AJAX requests fills ViewBag with
 * asset, deploy-path, cache-busting and branding values. Its redirect helpers build action URLs
 * through the deploy-path helper and return them as local redirects.
 */
using HelpDesk.Mvc;
using HelpDesk.Services.Interfaces;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Routing;
using Microsoft.Extensions.DependencyInjection;
using System.Linq;

namespace HelpDesk.Controllers.Base
{
	public class BaseController : Controller
	{
		protected readonly string AppRoot;
		protected readonly IHelpDeskAppConfig AppConfig;

		public BaseController(IHelpDeskAppConfig appConfig)
		{
			AppConfig = appConfig;
			// DeployPath "/desk/" gives "~/desk"; a null DeployPath gives "~/".
			AppRoot = $"~/{AppConfig.DeployPath?.Trim('/')}"; // Including a tilda!
		}

		public override void OnActionExecuting(ActionExecutingContext context)
		{
			var helpDeskConfig = context.HttpContext.RequestServices.GetService<IHelpDeskInfrastructureConfig>();
			// Url.Content expands the tilde against the request's base path; trimming keeps the
			// root without a trailing slash.
			helpDeskConfig.ApplicationRoot = Url.Content(AppRoot).TrimEnd('/');

			if (!context.HttpContext.Request.IsAjaxRequest())
			{
				var deployPath = GetNonEmptyConfiguration(string.Empty, AppConfig.DeployPath?.Trim('/'));
				var cdnHash = GetNonEmptyConfiguration(string.Empty, helpDeskConfig.AssetsHash);

				// A blank AssetsUrl falls back to "~", so assets resolve relative to the app.
				var cdnUrl = GetNonEmptyConfiguration("~", helpDeskConfig.AssetsUrl, helpDeskConfig.AssetsUrl).TrimEnd('/');

				var cdnHashParameter = string.Empty;

				if (!string.IsNullOrWhiteSpace(cdnHash))
				{
					cdnHashParameter = $"?v={cdnHash}";
				}

				// With cdnUrl "~" and deployPath "desk" this is "~/desk"; an empty deploy path
				// leaves "~".
				var staticsPath = $"{cdnUrl}/{deployPath}".TrimEnd('/');

				ViewBag.AssetsUrl = cdnUrl;
				ViewBag.DeployPath = deployPath;
				ViewBag.LogoFileName = AppConfig.LogoFileName ?? "";
				ViewBag.PortalName = string.IsNullOrWhiteSpace(AppConfig.PortalName) ? "JalvaRel Service Desk" : AppConfig.PortalName;
				ViewBag.StaticsUrl = staticsPath;
				ViewBag.StaticsHashParameter = cdnHashParameter;
			}

			base.OnActionExecuting(context);
		}

		protected string GetNonEmptyConfiguration(string defaultValue, params string[] configOptions)
		{
			// Returns the first non-blank option, trimmed; with no such option the default is
			// returned.
			var option = configOptions.FirstOrDefault(o => !string.IsNullOrWhiteSpace(o))?.Trim();

			return (option != null) ? option : defaultValue;
		}

		protected virtual ActionResult RedirectToActionWithDeployPath(string actionName, string controllerName, object routeValues = null)
		{
			var urlHelper = new UrlHelper(ControllerContext);
			// LocalRedirect throws if the built URL is not local.
			return LocalRedirect(UrlDeployPathHelper.ActionWithDeployPath(urlHelper, actionName, controllerName, routeValues));
		}

		protected virtual ActionResult RedirectToActionWithDeployPath(string actionName)
		{
			var urlHelper = new UrlHelper(ControllerContext);
			return LocalRedirect(UrlDeployPathHelper.ActionWithDeployPath(urlHelper, actionName, null, null));
		}
	}
}
