/*
 * Transfers files to and from the API. Downloads use WebRequest directly, so the token has to be
 * appended to the URI by hand. Uploads build a multipart POST through the inherited
 * CreateAuthRequest, so any override in a subclass also applies to them. The download's file name
 * comes from the Content-Disposition header, which is parsed leniently.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using RestSharp;
using Tp.Core;

namespace HelpDesk.Services.Implementation
{
    public class TpFileClient : TpClientBase
    {
        private readonly IHelpDeskConnectionConfig _connectionConfig;

        public TpFileClient(IHelpDeskConnectionConfig connectionConfig) : base(connectionConfig)
        {
            _connectionConfig = connectionConfig;
        }

        public async Task<Dto.File> DownloadFile(Uri uri)
        {
            // WebRequest bypasses CreateAuthRequest, so the token from the config is added here
            // instead.
            uri = uri.AddQueryParameter("token", _connectionConfig.TpAuthToken);
            var request = WebRequest.Create(uri);
            request.Method = "GET";
            
    
            // The body is copied into memory before the response is disposed, so Content stays
            // readable afterwards.
            using (var response = await request.GetResponseAsync())
            {
                return new Dto.File
                {
                    Content = response.GetResponseStream().ToMemoryStream(),
                    ContentType = response.ContentType,
                    FileName = GetContentDisposition(response.Headers)?.FileName?.Trim('"', '\'')
                };

            }
        }

        public async Task<TResponse> UploadFile<TResponse>(string url, Dto.File file)
        {
            var client = CreateRestClient();

            var request = CreateFileRequest(url, file);
            var response = await client.ExecuteTaskAsync<TResponse>(request);

            // The response status is not checked, so the caller receives whatever RestSharp
            // deserialized.
            return response.Data;
        }

        protected RestRequest CreateFileRequest(string url, Dto.File file, string parameterName = "file")
        {
            var request = CreateAuthRequest(url, Method.POST);
            request.AddHeader("Content-Type", "multipart/form-data");
            // ToArray copies the whole content into a byte array. The form field defaults to
            // "file", and attachment uploads pass "attachment" instead.
            request.AddFile(parameterName, file.Content.ToArray(), file.FileName, file.ContentType);
            return request;
        }

        protected static ContentDispositionHeaderValue GetContentDisposition(WebHeaderCollection headerCollection)
        {
            // Any exception thrown inside, including a parse failure, is swallowed and the method
            // returns null.
            return Maybe.Try(() =>
            {
                    var headerValue = headerCollection["Content-Disposition"];
                    if (string.IsNullOrWhiteSpace(headerValue))
                    {
                        return null;
                    }
                    
                    // A bare value such as filename=a.txt has no disposition type for the parser,
                    // so it becomes "attachment; filename=a.txt".
                    if (headerValue.StartsWith("filename"))
                    {
                        headerValue = "attachment; {0}".Fmt(headerValue);
                    }

                    return ContentDispositionHeaderValue.Parse(headerValue);
                })
                .GetOrDefault(null);
        }
    }
}
