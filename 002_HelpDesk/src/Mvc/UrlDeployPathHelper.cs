/*
 * Builds action URLs prefixed with the configured deploy path, which is read per request from
 * IHelpDeskAppConfig.
 */
using HelpDesk.Services.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace HelpDesk.Mvc
{
    public static class UrlDeployPathHelper
    {
        public static string ActionWithDeployPath(this IUrlHelper url, string actionName, string controllerName, object routeValues)
        {
            var appConfig = (IHelpDeskAppConfig)url.ActionContext.HttpContext.RequestServices.GetService(typeof(IHelpDeskAppConfig));

            var action = url.Action(actionName, controllerName, routeValues);
            
            // Trailing slashes are trimmed and one slash is added in front. A DeployPath of
            // helpdesk/ with action /Home/Index gives /helpdesk/Home/Index, and a blank setting
            // leaves the URL unchanged.
            var deployPath = !string.IsNullOrWhiteSpace(appConfig.DeployPath) 
                ? appConfig.DeployPath.TrimEnd('/') 
                : string.Empty;

            if (!string.IsNullOrWhiteSpace(deployPath))
            {
                action = $"/{deployPath}{action}";
            }
            
            return action;
        }

        public static string ActionWithDeployPath(this IUrlHelper url, string actionName)
        {
            // A null controller lets Action fall back to the current request's controller.
            return ActionWithDeployPath(url, actionName, null, null);
        }
    }
}
