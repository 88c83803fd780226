/*
 * Sends authenticated JSON requests to a REST server through RestSharp and wraps each reply in the
 * service's own response types. Every method builds a fresh client and gets its request from
 * CreateAuthRequest, which adds JSON headers and a format query parameter to the base class's
 * authenticated request. Get puts select, where, orderBy, skip and take in the query string. When
 * the URL would pass 2048 characters, Get switches to a POST with a method-override header and a
 * JSON body. Get, Post and Delete pass the raw reply through Reached, so an unreachable server
 * raises its WebException instead of returning a response.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.Interfaces.Network;
using RestSharp;
using IEndpoint = HelpDesk.Services.Interfaces.Network.IEndpoint;

namespace HelpDesk.Services.Implementation
{
    public class TpRestClient : TpClientBase, IEndpoint
    {
        public TpRestClient(IHelpDeskConnectionConfig connectionConfig) : base(connectionConfig)
        {
        }

        public TpRestClient(string tpAuthToken, string tpUrl) : base(tpAuthToken, tpUrl)
        {
        }

        /// <summary>
        /// Measures the fully built URI, query string included, so the check sees every parameter
        /// added before it; a URI of 2100 characters returns false.
        /// </summary>
        private bool CanFitUrl(IRestClient client, IRestRequest request)
        {
            var uri = client.BuildUri(request);
            return uri.AbsoluteUri.Length <= 2048;
        }

        /// <summary>
        /// Unlike Get, Post and Delete, this reply skips Reached, so a WebException is not thrown
        /// here; the caller sees only the data, status code and content.
        /// </summary>
        public async Task<HelpDesk.Services.Interfaces.IRestResponse<object>> MakeAuthRequest(string url)
        {
            var client = CreateRestClient();
            var request = CreateAuthRequest(url, Method.GET);
            var response = await client.ExecuteTaskAsync<object>(request);

            return new RestResponse<object>
            {
                Data = response.Data,
                StatusCode = response.StatusCode,
                RawContent = response.Content
            };
        }

        public async Task<HelpDesk.Services.Interfaces.IRestResponse<T>> Get<T>(string url, QueryParameters parameters = null) where T : new()
        {
            var client = CreateRestClient();

            // Q flattens multi-line expressions, and skip and take are sent as text only when they
            // are set.
            var request = CreateAuthRequest(url, Method.GET)
                .AddQueryParameter("select", Q(parameters?.Select))
                .AddQueryParameter("where", Q(parameters?.Where))
                .AddQueryParameter("orderBy", Q(parameters?.OrderBy))
                .AddQueryParameter("skip", parameters == null || parameters.Skip == null ? null : parameters.Skip.ToString())
                .AddQueryParameter("take", parameters == null || parameters.Take == null ? null : parameters.Take.ToString());

            // The fallback replaces the whole request, so the filters travel as the
            // JSON-serialized parameters object in the body instead of the query string. The
            // override header asks the server to treat the POST as a GET.
            if (!CanFitUrl(client, request))
            {
                request = CreateAuthRequest(url, Method.POST)
                    .AddHeader("X-HTTP-Method-Override", "GET")
                    .AddJsonBody(parameters);
            }

            var response = Reached(await client.ExecuteTaskAsync<T>(request));

            return new RestResponse<T>
            {
                Data = response.Data,
                StatusCode = response.StatusCode,
                RawContent = response.Content
            };
        }

        public async Task<HelpDesk.Services.Interfaces.IRestResponse<T>> Post<T>(string url, object data = null) where T : new()
        {
            var client = CreateRestClient();
            var request = CreateAuthRequest(url, Method.POST);

            if (data != null)
            {
                request.AddJsonBody(data);
            }

            var response = Reached(await client.ExecuteTaskAsync<T>(request));

            return new RestResponse<T>
            {
                Data = response.Data,
                StatusCode = response.StatusCode,
                RawContent = response.Content
            };
        }

        public async Task<HelpDesk.Services.Interfaces.IRestResponse> Delete(string url, object data = null, bool viaPost = false)
        {
            var client = CreateRestClient();
            IRestRequest request;

            // With viaPost the request goes out as a POST whose override header names DELETE as
            // the intended method.
            if (viaPost)
            {
                request = CreateAuthRequest(url, Method.POST).AddHeader("X-HTTP-Method-Override", "DELETE");
            }
            else
            {
                request = CreateAuthRequest(url, Method.DELETE);
            }

            if (data != null)
            {
                request.AddJsonBody(data);
            }

            // The non-generic call reads no typed data, so the result carries only the status and
            // the raw content.
            var response = Reached(await client.ExecuteTaskAsync(request));

            return new RestResponse
            {
                StatusCode = response.StatusCode,
                RawContent = response.Content
            };
        }

        /// <summary>
        /// Every request this class builds, including the POST fallback in Get, gets JSON Accept
        /// and Content-Type headers and format=json in its query string.
        /// </summary>
        protected override RestRequest CreateAuthRequest(string url, Method method)
        {
            var request = base.CreateAuthRequest(url, method);
            request.AddHeader("Accept", Formats.ApplicationJson);
            request.AddHeader("Content-Type", Formats.ApplicationJson);
            request.AddQueryParameter("format", "json");

            return request;
        }

        /// <summary>
        /// RestSharp keeps a transport failure in the response; a server that can't be reached
        /// surfaces as its WebException, which ResponseHandlingEndpoint reports as unavailable.
        /// </summary>
        private static TResponse Reached<TResponse>(TResponse response) where TResponse : RestSharp.IRestResponse
        {
            if (response.ErrorException is System.Net.WebException)
            {
                throw response.ErrorException;
            }
            return response;
        }

        /// <summary>
        /// Replaces line breaks and the whitespace around each line of a query expression with a
        /// single space.
        /// </summary>
        public static string Q(string str)
        {
            // Example: "a = 1\n  and b = 2 " becomes "a = 1 and b = 2", and a null input yields an
            // empty string. A CRLF break also collapses, since Trim removes the carriage return
            // left before each '\n'.
            var replaced = str?.Split('\n').Select(s => s.Trim()) ?? Enumerable.Empty<string>();
            return string.Join(" ", replaced);
        }
    }
}
