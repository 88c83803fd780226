/*
 * Configures the global Serilog logger once at startup. It writes JSON to the console, takes its
 * minimum level from LOG_LEVEL, enriches from the log context and excludes events for /health
 * requests.
 */
using Microsoft.AspNetCore.Hosting;

using Serilog;
using Serilog.Events;

using System;

using static System.Environment;

namespace HelpDesk.Web
{
	public static class StartupLogs
	{
		public static void ConfigureSerilog(IHostingEnvironment env)
		{
			LogEventLevel logLevel = GetLogLevel();

			Log.Logger = new LoggerConfiguration()
				.Enrich.FromLogContext()
				.MinimumLevel.Is(logLevel)
				.WriteTo.Console(new Serilog.Formatting.Json.JsonFormatter())
				.ExcludeHealthCheck()
				.CreateLogger();
		}

		private static LogEventLevel GetLogLevel()
		{
			// An unset LOG_LEVEL means Information. Matching ignores case, so "DEBUG" gives Debug,
			// and unknown names such as "info" also fall back to Information.
			string level = GetEnvironmentVariable("LOG_LEVEL") ?? "Information";

			switch (level.ToLowerInvariant())
			{
				case "verbose":
				case "trace":
				case "silly":
					return LogEventLevel.Verbose;
				case "debug":
					return LogEventLevel.Debug;
				case "information":
					return LogEventLevel.Information;
				case "warning":
					return LogEventLevel.Warning;
				case "error":
					return LogEventLevel.Error;
				case "critical":
				case "fatal":
					return LogEventLevel.Fatal;
				default:
					return LogEventLevel.Information;
			}
		}

		public static LoggerConfiguration ExcludeHealthCheck(this LoggerConfiguration loggerConfiguration)
		{
			// Only events carrying a string RequestPath equal to "/health" in any casing are
			// dropped; "/health/" and "/health/x" are still logged.
			return loggerConfiguration
				.Filter.ByExcluding(Serilog.Filters.Matching.WithProperty<string>("RequestPath",
					path => path.ToLowerInvariant() == "/health"));
		}
	}
}
