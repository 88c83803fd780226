/*
 * Wraps all later middleware to time each request and record the duration in a response_time
 * histogram labelled by app, method, path and status. Unhandled exceptions are counted in
 * errors_count. Both metrics are created once when the pipeline is built and shared by every
 * request.
 */
using System;
using System.Diagnostics;

using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

using Prometheus;

namespace HelpDesk.Web.Middlewares
{
	public static class MonitoringMiddlewareExtensions
	{
		public static void MonitorResponse(this IApplicationBuilder app)
		{
			Counter errorCounter = Prometheus.Metrics
				.CreateCounter("errors_count", "Errors count", new[] {"app"});

			Histogram responseTime = Prometheus.Metrics
				.CreateHistogram("response_time", "Response time", new[] { "app", "method", "path", "status" });

			app.Use(async (ctx, next) =>
			{
				int status = ctx.Response.StatusCode;
				Stopwatch elapsedTime = Stopwatch.StartNew();

				try
				{
					await next();
					status = ctx.Response.StatusCode;
				}
				catch (Exception)
				{
					// A failure is recorded as 500 whatever status the response held, then
					// rethrown so outer handlers still see it.
					status = 500;
					errorCounter.Labels("servicedesk").Inc();
					throw;
				}
				finally
				{
					elapsedTime.Stop();
					// Dividing milliseconds by 1000.0 stores seconds in the histogram, so 1500 ms
					// is observed as 1.5.
					responseTime.Labels("servicedesk", ctx.Request.Method, ctx.Request.Path, status.ToString())
						.Observe(elapsedTime.ElapsedMilliseconds / 1000.0);
				}
			});
		}
	}
}
