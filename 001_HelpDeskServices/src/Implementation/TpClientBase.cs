/*
 * Holds the API token and base URL shared by the API clients and builds RestSharp objects from
 * them. Derived classes take a client from CreateRestClient and a request from CreateAuthRequest,
 * and can override either one to adjust the defaults.
 */
using HelpDesk.Services.Interfaces;
using RestSharp;
using RestSharp.Deserializers;
using RestSharp.Serializers;

namespace HelpDesk.Services.Implementation
{
    public abstract class TpClientBase
    {
        private readonly string _tpAuthToken;

        private readonly string _tpUrl;

        protected TpClientBase(string tpAuthToken, string tpUrl)
        {
            _tpAuthToken = tpAuthToken;
            _tpUrl = tpUrl;
        }

        protected TpClientBase(IHelpDeskConnectionConfig connectionConfig)
        {
            _tpAuthToken = connectionConfig.TpAuthToken;
            _tpUrl = connectionConfig.TpUrl;
        }

        protected virtual RestClient CreateRestClient()
        {
            var client = new RestClient(_tpUrl);
            // Removing the default handlers means only application/json responses are
            // deserialized, using the JSON.NET handler.
            client.ClearHandlers();
            var handler = new RestSharpJsonNetSerializer();
            client.AddHandler(Formats.ApplicationJson, handler);
            
            return client;
        }

        protected virtual RestRequest CreateAuthRequest(string url, Method method)
        {
            var serializer = new RestSharpJsonNetSerializer();
            var request = new RestRequest(url, method)
            {
                JsonSerializer = serializer,
                RequestFormat = DataFormat.Json
            };
            // The token goes on the query string of every request built here, not in a header.
            request.AddQueryParameter("token", _tpAuthToken);
            return request;
        }
    }
}
