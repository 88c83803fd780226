/*
 * Exercises the multi-account mode: a Portal in the OnDemand environment whose object storage
 * endpoint is the tracker server. Register stores an account's config, and ForAccount builds
 * requests that pick the account by the X-Tp-Account header. Registration has to come before any
 * account config can be read. The last test binds a loopback UDP socket to catch the StatsD hit
 * counter.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace HelpDesk.Tests
{
    public class OnDemandTests
    {
        /// <summary>
        /// Passes statsPort as StatsDHostPort. objectStorageEndpoint goes through the
        /// trackerSettings callback because the tracker URL only exists once the Portal constructor
        /// has started the tracker.
        /// </summary>
        private static Portal OnDemand(int statsPort = 9)
        {
            return new Portal(new Dictionary<string, string> { ["StatsDHostPort"] = statsPort.ToString() }, "OnDemand", portal => new Dictionary<string, string>
            {
                ["objectStorageEndpoint"] = portal.TrackerUrl
            });
        }

        /// <summary>
        /// Posts a registration for a fixed account name, carrying the tracker URL and the given
        /// token.
        /// </summary>
        private static async Task<HttpResponseMessage> Register(HttpClient client, Portal portal, string token)
        {
            return await client.PostAsync("/api/v1/ondemand/register/acme", Portal.Json(new
            {
                tpUrl = portal.TrackerUrl, tpAuthToken = token, isGlobal = true, webmasterLocation = "help@acme.example"
            }));
        }

        private static HttpRequestMessage ForAccount(string path, string account, string token = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            // Tp-Token is added only when a token is given, so config reads can be made with or
            // without it.
            request.Headers.Add("X-Requested-With", "XMLHttpRequest");
            request.Headers.Add("X-Tp-Account", account);
            if (token != null) request.Headers.Add("Tp-Token", token);
            return request;
        }

        [Fact]
        public async Task Register_KeepsTheConfigOnlyForATokenTheTrackerAccepts_ConfigNeedsTheToken()
        {
            using (var portal = OnDemand())
            {
                var client = portal.Client();
                // A refused token gives 412 and stores nothing, so the account's webmaster lookup
                // afterwards is 404.
                Assert.Equal(HttpStatusCode.PreconditionFailed, (await Register(client, portal, "refused")).StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, (await client.SendAsync(ForAccount("/api/v1/config/webmaster", "acme"))).StatusCode);

                Assert.Equal(HttpStatusCode.NoContent, (await Register(client, portal, Portal.Token)).StatusCode);
                var config = await (await client.SendAsync(ForAccount("/api/v1/ondemand/config", "acme", Portal.Token))).ReadJson();
                Assert.Equal("help@acme.example", (string)config["WebmasterLocation"]);
                // A token that differs from the registered one gets 403.
                Assert.Equal(HttpStatusCode.Forbidden, (await client.SendAsync(ForAccount("/api/v1/ondemand/config", "acme", "wrong"))).StatusCode);
            }
        }

        [Fact]
        public async Task AccountRequests_UseThatAccountsConfigByHeaderOrSubdomain_UnknownAccountsAreNotFound()
        {
            using (var portal = OnDemand())
            {
                var client = portal.Client();
                await Register(client, portal, Portal.Token);

                var byHeader = await (await client.SendAsync(ForAccount("/api/v1/config/app", "acme"))).ReadJson();
                Assert.Equal("http://127.0.0.1:5100", (string)byHeader["host"]);
                var bySubdomain = new HttpRequestMessage(HttpMethod.Get, "/api/v1/config/webmaster");
                bySubdomain.Headers.Host = "acme.helpdesk.localhost";
                Assert.Equal("help@acme.example", (string)(await (await client.SendAsync(bySubdomain)).ReadJson())["web_master"]);

                // An unregistered account gets 404 for config, while status still answers 204.
                Assert.Equal(HttpStatusCode.NotFound, (await client.SendAsync(ForAccount("/api/v1/config/webmaster", "globex"))).StatusCode);
                Assert.Equal(HttpStatusCode.NoContent, (await client.SendAsync(ForAccount("/api/v1/status", "globex"))).StatusCode);
            }
        }

        [Fact]
        public async Task EveryRequest_SendsAHitCounterForItsAccountToStatsD()
        {
            using (var statsd = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var portal = OnDemand(((IPEndPoint)statsd.Client.LocalEndPoint).Port))
            {
                await portal.Client().SendAsync(ForAccount("/api/v1/status", "acme"));
                // The receive starts after the request has finished. The datagram waits in the
                // socket buffer, and the five-second bound turns a missing packet into a failed
                // assertion instead of a hang.
                var received = statsd.ReceiveAsync();
                Assert.Same(received, await Task.WhenAny(received, Task.Delay(5000)));
                Assert.Equal("hit.acme:1|c", Encoding.ASCII.GetString(received.Result.Buffer));
            }
        }
    }
}
