/*
 * Checks the portal's host-level behaviour in its default Production environment. On-demand
 * registration answers 404, and the health, version and metrics endpoints respond. Failures
 * talking to the tracker map to particular status codes. Each test builds its own Portal in a
 * using block, so the tracker server that Portal starts is stopped before the next test.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Xunit;

namespace HelpDesk.Tests
{
    public class HostingTests
    {
        [Fact]
        public async Task OnSite_OnDemandPathsAnswerNotFound()
        {
            using (var portal = new Portal())
            {
                // Outside the OnDemand environment the register path answers 404 even when the
                // body is well formed.
                var response = await portal.Client().PostAsync("/api/v1/ondemand/register/acme", Portal.Json(new { tpUrl = portal.TrackerUrl }));
                Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
            }
        }

        [Fact]
        public async Task HealthVersionAndMonitoring()
        {
            using (var portal = new Portal())
            {
                var client = portal.Client();
                Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/health")).StatusCode);
                Assert.NotEmpty(await client.GetStringAsync("/version"));
                Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/no/such/page")).StatusCode);
                // The /no/such/page request above must run first, because its 404 is expected in
                // metrics with method, path and status as labels.
                var metrics = await client.GetStringAsync("/metrics");
                Assert.Contains("response_time_count{app=\"servicedesk\",method=\"GET\",path=\"/no/such/page\",status=\"404\"}", metrics);
            }
        }

        [Fact]
        public async Task Errors_TrackerDownIs408AndARefusedTokenIs412()
        {
            // This tpUrl replaces the one the Portal constructor sets, because caller settings are
            // written after the default. The asserted message shows the portal cannot connect
            // there.
            using (var portal = new Portal(new Dictionary<string, string> { ["tpUrl"] = "http://127.0.0.1:9" }))
            {
                var response = await portal.Client().GetAsync("/api/v1/config/app");
                Assert.Equal(HttpStatusCode.RequestTimeout, response.StatusCode);
                Assert.Contains("not able to connect", (string)(await response.ReadJson())["Errors"][""][0]);
            }
            // A token the tracker refuses comes back as 412 with ErrorType GeneralError.
            using (var portal = new Portal(new Dictionary<string, string> { ["tpAuthToken"] = "stale" }))
            {
                var response = await portal.Client().GetAsync("/api/v1/config/app");
                Assert.Equal(HttpStatusCode.PreconditionFailed, response.StatusCode);
                Assert.Equal("GeneralError", (string)(await response.ReadJson())["ErrorType"]);
            }
        }
    }
}
