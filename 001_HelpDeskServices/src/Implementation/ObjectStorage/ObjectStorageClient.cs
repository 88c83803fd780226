/*
 * Wraps an object storage HTTP API with RestSharp to list and create containers, upload and
 * download files, and store objects as serialized content. Every public call first goes through
 * CreateClient, which logs in lazily with the user name and key. The auth token, storage URL and
 * expiry it gets back are cached in instance fields and reused across calls. Each call then gets a
 * fresh client aimed at the storage URL that carries the token as a default header. UploadData and
 * GetData add serialization on top of UploadFile and DownloadFile. Failed responses throw, except
 * a 404 on download, which yields null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Interfaces;
using RestSharp;
using File = HelpDesk.Services.Dto.File;

namespace HelpDesk.Services.Implementation.ObjectStorage
{
    /// <summary>
    /// Dynamics features Swift based object storage.
    /// https://docs.cloud.oneandone.com/public-cloud/docs/en/Object_Storage/Overview.html 
    /// http://developer.openstack.org/api-ref-objectstorage-v1.html
    /// </summary>
    public class ObjectStorageClient : IObjectStorageClient
    {
        /// <summary>
        /// Sent only to the auth endpoint, as the X-Auth-User and X-Auth-Key headers.
        /// </summary>
        private readonly string _userName;
        private readonly string _apiKey;

        private readonly string _endpoint;
        /// <summary>
        /// Set by Authorize; with _storageUrl and _tokenExpirationDate it decides in CreateClient
        /// whether a new login is needed.
        /// </summary>
        private string _authToken;
        /// <summary>
        /// UTC instant built from the server Date plus the expiry seconds; null counts as already
        /// expired.
        /// </summary>
        private DateTime? _tokenExpirationDate;
        private string _storageUrl;

        /// <summary>
        /// Reads endpoint, account and key from configuration under these keys and passes them to
        /// the other constructor.
        /// </summary>
        public ObjectStorageClient(IConfiguration configuration)
            : this(configuration.Get("objectStorageEndpoint"), configuration.Get("objectStorageAccount"), configuration.Get("objectStorageKey"))
        {
        }

        public ObjectStorageClient(string endpoint, string userName, string apiKey)
        {
            _endpoint = endpoint;
            _userName = userName;
            _apiKey = apiKey;
        }

        /// <summary>
        /// Get the available storage containers.
        /// </summary>
        public async Task<IEnumerable<Container>> GetContainers()
        {
            var client = await CreateClient();
            var request = CreateRequest("/", Method.GET);

            // Data is null when the request failed or the body could not be deserialized, and both
            // cases throw.
            var response = await client.ExecuteTaskAsync<IEnumerable<Container>>(request);

            if (response.Data == null)
            {
                throw new Exception($"Failed to get containers. Response code: {(int)response.StatusCode}, error: {response.ErrorMessage}");
            }

            return response.Data;
        }
        
        /// <summary>
        /// Create new container.
        /// </summary>
        public async Task<Container> CreateContainer(string name)
        {
            var client = await CreateClient();
            var request = CreateRequest($"/{name}", Method.PUT);

            var response = await client.ExecuteTaskAsync(request);

            // The Container returned carries only the name, since the PUT response body is not
            // read.
            if (!response.StatusCode.IsSuccessful())
            {
                throw new Exception($"Unable to create container. Response code: {(int)response.StatusCode}, error: {response.ErrorMessage}");
            }

            return new Container
            {
                Name = name
            };
        }

        /// <summary>
        /// Upload the file into the container.
        /// </summary>
        public async Task UploadFile(string containerName, File file, string path = null)
        {
            if (file == null)
            {
                throw new ArgumentNullException(nameof(file));
            }

            var client = await CreateClient();
            // Null segments are dropped so path can be omitted; ("docs", "a.txt", null) joins to
            // "docs" + separator + "a.txt" using the platform directory separator.
            var url = Path.Combine(new[] { containerName, file.FileName, path }.Where(s => s != null).ToArray());
            var request = CreateRequest($"/{url}", Method.PUT);

            request.AddHeader("Content-Type", file.ContentType);
            // The whole content is buffered into the body as a byte array, with the content type
            // also used as the parameter name.
            request.AddParameter(file.ContentType, file.Content.ToArray(), ParameterType.RequestBody);

            var response = await client.ExecuteTaskAsync(request);

            if (!response.StatusCode.IsSuccessful())
            {
                throw new Exception(
                    $"Unable to upload file. Response code: {(int) response.StatusCode}, error: {response.ErrorMessage}");
            }
        }

        /// <summary>
        /// Download the file from the container.
        /// </summary>
        public async Task<File> DownloadFile(string containerName, string fileName, string path = null)
        {
            var client = await CreateClient();
            var urlParts = new[] {containerName, fileName, path}.Where(s => s != null).ToArray();
            var url = Path.Combine(urlParts);
            var request = CreateRequest($"/{url}", Method.GET);
            var response = await client.ExecuteTaskAsync(request);

            // NotFound is checked before the general success check, so a missing object returns
            // null instead of throwing; GetData relies on this.
            if (response.StatusCode == HttpStatusCode.NotFound)
            {
                return null;
            }

            if (!response.StatusCode.IsSuccessful())
            {
                throw new Exception(
                    $"Unable to download file at /{url}. Response code: {(int)response.StatusCode}, error: {response.ErrorMessage}");
            }

            // ContentType is null when the response lacks that header; Content wraps the raw
            // response bytes.
            return new File
            {
                FileName = fileName,
                ContentType = ExtractHeaderValue(response.Headers, "Content-Type"),
                Content = new MemoryStream(response.RawBytes)
            };
        }

        /// <summary>
        /// Serialize the object data and upload it into the container.
        /// </summary>
        public async Task UploadData<T>(string containerName, T data, string fileName, string path = null) where T : new()
        {
            // The serialized stream goes to UploadFile, which sends its bytes as the body under
            // content type text/plain.
            var jsonData = new MemoryStream();
            data.Serialize(jsonData);

            var file = new File
            {
                FileName = fileName,
                Content = jsonData,
                ContentType = "text/plain"
            };

            await UploadFile(containerName, file, path);
        }

        /// <summary>
        /// Download the file and try to deserialize it into the object data.
        /// </summary>
        public async Task<T> GetData<T>(string containerName, string fileName, string path = null) where T : new()
        {
            var file = await DownloadFile(containerName, fileName, path);

            // A missing object gives default(T), which is null for a reference type, not a new T
            // despite the new() constraint.
            return file == null ? default(T) : file.Content.Deserialize<T>();
        }

        /// <summary>
        /// Authorize the client.
        /// </summary>
        private async Task Authorize()
        {
            var client = new RestClient(_endpoint);
            // Authentication uses the base endpoint, because the storage URL is only learned from
            // this response.
            var request = new RestRequest("/auth/v1.0", Method.GET);

            request.AddHeader("X-Auth-User", _userName).AddHeader("X-Auth-Key", _apiKey);

            var response = await client.ExecuteTaskAsync(request);

            if (response.StatusCode.IsSuccessful())
            {
                _authToken = ExtractHeaderValue(response.Headers, "X-Auth-Token");
                ExtractHeaderValue(response.Headers, "X-Storage-Token");
                _storageUrl = ExtractHeaderValue(response.Headers, "X-Storage-Url");
                var expires = ExtractHeaderValue(response.Headers, "X-Auth-Token-Expires");
                // The expiry is only updated when this header is present; otherwise the earlier
                // value stays, or null, which forces a login on the next call.
                if (!string.IsNullOrWhiteSpace(expires))
                {
                    // Expiry is anchored to the server's Date header, not the local clock; Date
                    // 12:00:00 UTC with expires "3600" gives 13:00:00 UTC.
                    DateTime dateTime = DateTime.Parse(ExtractHeaderValue(response.Headers, "Date")).ToUniversalTime();
                    _tokenExpirationDate = dateTime.AddSeconds(Convert.ToInt32(expires));
                }
            }
            else
            {
                throw new Exception($"Object storage authorization failed. Response code: {(int)response.StatusCode}, error: {response.ErrorMessage}");
            }
        }

        /// <summary>
        /// Create new authorized client.
        /// Renews token if needed.
        /// </summary>
        private async Task<RestClient> CreateClient()
        {
            // A null expiry becomes DateTime.MinValue here, so it always triggers Authorize.
            if (string.IsNullOrWhiteSpace(_storageUrl) || string.IsNullOrWhiteSpace(_authToken) ||
                _tokenExpirationDate.GetValueOrDefault() <= DateTime.UtcNow)
            {
                await Authorize();
            }

            // A new RestClient is built on every call, so the current token is attached each time.
            var client = new RestClient(_storageUrl);

            client.AddDefaultHeader("X-Auth-Token", _authToken);

            return client;
        }

        /// <summary>
        /// Create authorized request.
        /// </summary>
        private RestRequest CreateRequest(string url, Method method)
        {
            // RelativeOrAbsolute lets the leading-slash paths resolve against the client's storage
            // URL.
            return new RestRequest(new Uri(url, UriKind.RelativeOrAbsolute), method);
        }

        /// <summary>
        /// Extract the header value.
        /// </summary>
        private string ExtractHeaderValue(IList<Parameter> headers, string headerName)
        {
            // Takes the first header whose name matches case-insensitively; returns null if none
            // matches or its value is null.
            var parameter = headers.FirstOrDefault(p => p.Name.Equals(headerName, StringComparison.OrdinalIgnoreCase));

            return parameter?.Value?.ToString();
        }
    }
}
