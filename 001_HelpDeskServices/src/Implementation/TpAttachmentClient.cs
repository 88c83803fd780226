/*
 * Handles attachments over the HTTP API: it uploads a file as multipart form data, downloads an
 * attachment or its thumbnail, and deletes an attachment by id. Uploads and deletes use the
 * RestSharp client and the token-bearing requests from the base classes. Downloads reuse
 * DownloadFile and copy its result into an AttachmentFile. The CreateAuthRequest override forces
 * every request built here, including the delete, into multipart form data.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.Interfaces.Network;
using RestSharp;

namespace HelpDesk.Services.Implementation
{
    public class TpAttachmentClient : TpFileClient, IAttachmentClient
    {
        public TpAttachmentClient(IHelpDeskConnectionConfig connectionConfig) : base(connectionConfig)
        {
        }

        /// <summary>
        /// Uploads a file to JalvaRel.
        /// </summary>
        public async Task<Attachment> PostAttachmentFile(AttachmentFile file, int? generalId)
        {
            var client = CreateRestClient();

            var request = CreateFileRequest("UploadFile.ashx", file, "attachment");
            if (generalId.HasValue)
            {
                // generalId is sent only when the caller supplies it, so the server never receives
                // an empty generalId parameter.
                request.AddParameter("generalId", generalId);
            }

            var result = await client.ExecuteTaskAsync<ItemsContainer<ImmutableList<Attachment>>>(request);
            // Single throws if the response holds no attachment or more than one, and a null Data
            // or Items throws NullReferenceException.
            return result.Data.Items.Single();
        }

        public async Task<AttachmentFile> GetAttachmentFile(Attachment attachment)
        {
            var response = await DownloadFile(attachment.Uri);
            return new AttachmentFile
            {
                Content = response.Content,
                ContentType = response.ContentType,
                FileName = response.FileName
            };
        }

        public async Task<AttachmentFile> GetAttachmentThumbnail(Attachment attachment)
        {
            var response = await DownloadFile(attachment.ThumbnailUri);
            return new AttachmentFile
            {
                Content = response.Content,
                ContentType = response.ContentType,
                FileName = response.FileName
            };
        }

        public async Task<HttpStatusCode> DeleteAttachment(int attachmentId)
        {
            var client = CreateRestClient();
            var request = CreateAuthRequest($"/api/v1/attachments.asmx/{attachmentId}", Method.POST);
            // The request goes out as POST and this header asks the server to treat it as DELETE;
            // the id travels in both the path and the body.
            request.AddHeader("X-HTTP-Method-Override", "DELETE");
            request.AddJsonBody(new {id = attachmentId});
            var response = await client.ExecuteTaskAsync(request);
            // Errors are not thrown here; the caller must inspect the returned status code.
            return response.StatusCode;
        }

        protected override RestRequest CreateAuthRequest(string url, Method method)
        {
            var request = base.CreateAuthRequest(url, method);
            // Both CreateFileRequest and DeleteAttachment pass through this override, so it
            // applies to uploads and deletes alike.
            request.AlwaysMultipartFormData = true;
            return request;
        }
    }
}
