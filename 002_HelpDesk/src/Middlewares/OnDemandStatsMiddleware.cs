/*
 * Increments a StatsD counter named hit. followed by the current account name, once per request,
 * and then passes the request on. The count is awaited before the next middleware runs.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using StatsN;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Implementation.Hosting;

namespace HelpDesk.Middlewares
{
    public class OnDemandStatsMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly IServiceProvider _serviceProvider;

        public OnDemandStatsMiddleware(RequestDelegate next, IServiceProvider serviceProvider)
        {
            _next = next;
            _serviceProvider = serviceProvider;
        }

        public async Task Invoke(HttpContext context)
        {
            var stats = _serviceProvider.GetService<IStatsd>();
            var accountParser = _serviceProvider.GetService<AccountNameParser>();
            var accountName = accountParser.GetAccountName();

            // For an account named demo, this adds 1 to the counter hit.demo.
            await stats.CountAsync($"hit.{accountName}", 1);

            await _next(context);
        }
    }
}
