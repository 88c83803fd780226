/*
 * Starts the web host with the Startup class, Serilog as the only logging provider, and an extra
 * JSON settings file read from the data folder.
 */
using System.IO;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Serilog;

namespace HelpDesk
{
    public class Program
    {
        public static void Main(string[] args)
        {
            CreateHostBuilder(args).Build().Run();
        }

        /// <summary>
        /// Settings come from appsettings.json and then data/config.json, which the on-site
        /// config repository writes.
        /// </summary>
        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .ConfigureAppConfiguration(config =>
                {
                    // The folder exists before the host starts; the file is optional, so a first
                    // run without config.json still starts.
                    Directory.CreateDirectory("data");
                    // This file is added after the default sources, so its values take precedence
                    // over appsettings.json and the other defaults; reloadOnChange is off, so
                    // edits take effect only after a restart.
                    config.AddJsonFile(Path.GetFullPath("data/config.json"), optional: true, reloadOnChange: false);
                })
                .ConfigureLogging(logging => logging.ClearProviders().AddSerilog())
                .ConfigureWebHostDefaults(webBuilder => webBuilder.UseStartup<Startup>());
    }
}
