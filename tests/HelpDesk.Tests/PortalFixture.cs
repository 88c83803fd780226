/*
 * Hosts the portal in memory through WebApplicationFactory, pairing each instance with its own
 * tracker server on a free loopback port. The constructor starts the tracker first, because its
 * URL feeds tpUrl and any tracker-dependent settings. ConfigureWebHost layers those settings onto
 * the portal's configuration when the host is built. Dispose stops both servers. Parallel runs are
 * disabled because each Portal deletes the data directory on creation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HelpDesk.Tests
{
    /// <summary>
    /// The portal as Program and Startup join it, against a fresh stand-in for the tracking
    /// server on a free loopback port.
    /// </summary>
    public class Portal : WebApplicationFactory<Program>
    {
        /// <summary>
        /// The token Tracked sends to the tracker, and the one the on-demand tests register as
        /// accepted.
        /// </summary>
        public const string Token = "local-stand-in-token";
        private readonly Dictionary<string, string> _settings;

        public Portal(Dictionary<string, string> settings = null, string environment = "Production",
            System.Func<Portal, Dictionary<string, string>> trackerSettings = null)
        {
            // Clears the data folder in the working directory before each tracker starts, so no
            // portal sees files left by the one before.
            if (Directory.Exists("data")) Directory.Delete("data", true);
            // Port 0 lets the OS choose a free port; the real address is read back from Urls after
            // start.
            Tracker = TrackerServer.Program.Create(new[] { "--urls", "http://127.0.0.1:0" }, Path.Combine(AppContext.BaseDirectory, "data.json"));
            Tracker.StartAsync().GetAwaiter().GetResult();
            TrackerUrl = Tracker.Urls.First();
            _settings = new Dictionary<string, string> { ["tpUrl"] = TrackerUrl };
            // Caller settings and then trackerSettings overwrite the defaults key by key, so the
            // later source wins. trackerSettings runs after TrackerUrl is set, so it can use that
            // URL.
            foreach (var setting in (settings ?? new Dictionary<string, string>()).Concat(trackerSettings?.Invoke(this) ?? new Dictionary<string, string>()))
            {
                _settings[setting.Key] = setting.Value;
            }
            Environment = environment;
        }

        public WebApplication Tracker { get; }
        public string TrackerUrl { get; }
        public string Environment { get; }

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseEnvironment(Environment);
            // The in-memory collection is added after the portal's own sources, so its values take
            // precedence.
            builder.ConfigureAppConfiguration(config => config.AddInMemoryCollection(_settings));
        }

        public HttpClient Client(bool ajax = true)
        {
            // Redirects are not followed, so tests can assert the 302 and its Location.
            var client = CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
            if (ajax) client.DefaultRequestHeaders.Add("X-Requested-With", "XMLHttpRequest");
            return client;
        }

        public async Task<HttpClient> SignedIn(string login, string password)
        {
            var client = Client();
            var response = await client.PostAsync("/Auth/Login", Form(("EmailOrLogin", login), ("Password", password)));
            // Fails the test unless login redirects, which is how a successful sign-in answers.
            Assert.Equal(302, (int)response.StatusCode);
            return client;
        }

        /// <summary>
        /// Reads the stand-in's entities through its own query language.
        /// </summary>
        public async Task<JArray> Tracked(string resource, string select, string where = null)
        {
            using (var http = new HttpClient())
            {
                // An absent where is sent as empty, and take=1000 caps how many items come back.
                var url = $"{TrackerUrl}/api/v2/{resource}?token={Token}&select={Uri.EscapeDataString(select)}&where={Uri.EscapeDataString(where ?? "")}&take=1000";
                return (JArray)JObject.Parse(await http.GetStringAsync(url))["items"];
            }
        }

        public static FormUrlEncodedContent Form(params (string Key, string Value)[] fields)
        {
            return new FormUrlEncodedContent(fields.Select(f => new KeyValuePair<string, string>(f.Key, f.Value)));
        }

        public static StringContent Json(object body)
        {
            return new StringContent(JToken.FromObject(body).ToString(), System.Text.Encoding.UTF8, "application/json");
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            Tracker.StopAsync().GetAwaiter().GetResult();
        }
    }

    public static class HttpExtensions
    {
        /// <summary>
        /// Parses the body into a JToken, so both objects and arrays work; a non-JSON body throws.
        /// </summary>
        public static async Task<JToken> ReadJson(this HttpResponseMessage response)
        {
            return JToken.Parse(await response.Content.ReadAsStringAsync());
        }
    }
}
