/*
 * Resolves the current account name for every request and stores it in HttpContext.Items under the
 * key that is also used as the response header name. It then loads the help desk configuration.
 * When no configuration exists, the request ends with 404 unless its path mentions ondemand or
 * status. Every other request gets the account name header and goes on to the next middleware.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Implementation.Hosting;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Middlewares
{
    public class OnDemandHostingMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly IServiceProvider _serviceProvider;

        public OnDemandHostingMiddleware(RequestDelegate next, IServiceProvider serviceProvider)
        {
            _next = next;
            _serviceProvider = serviceProvider;
        }

        public async Task Invoke(HttpContext context)
        {
            var tpConfigRepository = _serviceProvider.GetService<IConfigRepository>();
            var accountParser = _serviceProvider.GetService<AccountNameParser>();
            var accountName = accountParser.GetAccountName();

            // This is set before the configuration check, so the item is present even when the
            // request ends with 404.
            context.Items[OnDemandHostingValues.TpAccountNameHeader] = accountName;

            var helpDeskConfig = tpConfigRepository.Get();

            // The match ignores case, so /OnDemand/setup passes. With no configuration,
            // /requests/5 stops here without calling later middleware.
            if (helpDeskConfig == null && context.Request.Path.HasValue
                && context.Request.Path.Value.IndexOf("ondemand", StringComparison.OrdinalIgnoreCase) == -1
                && context.Request.Path.Value.IndexOf("status", StringComparison.OrdinalIgnoreCase) == -1)
            {
                context.Response.StatusCode = 404;
                return;
            }
            
            context.Response.Headers.Add(OnDemandHostingValues.TpAccountNameHeader, accountName);
            await _next(context);
        }
    }
}
