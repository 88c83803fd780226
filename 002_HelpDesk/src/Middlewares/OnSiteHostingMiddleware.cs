/*
 * Middleware that answers 404 to any request whose path contains "ondemand" in any case, such as
 * "/OnDemand/x", and passes every other request to the next component.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;

namespace HelpDesk.Middlewares
{
    public class OnSiteHostingMiddleware
    {
        private readonly RequestDelegate _next;

        public OnSiteHostingMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            if ((context.Request.Path.HasValue) &&
                (context.Request.Path.Value.IndexOf("ondemand", StringComparison.OrdinalIgnoreCase) != -1))
            {
                // The next component is not invoked, so nothing later in the pipeline runs for
                // these requests.
                context.Response.StatusCode = 404;
            }
            else
            {
                await _next.Invoke(context);
            }
        }
    }
}
