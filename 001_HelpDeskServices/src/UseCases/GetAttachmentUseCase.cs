/*
 * Fetches one attachment's metadata by id from the REST API v1 resource URL, asking only for the
 * id, name, uri, thumbnailUri and general fields.
 */
using System;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class GetAttachmentUseCase
    {
        private readonly IEndpoint _endpoint;
        private readonly IApiUrls _apiUrls;

        public GetAttachmentUseCase(IEndpoint endpoint, IApiUrls apiUrls)
        {
            _endpoint = endpoint;
            _apiUrls = apiUrls;
        }

        public async Task<Attachment> GetAttachment(int attachmentId)
        {
            string url = $"{_apiUrls.RestApiV1.ForResource<Attachment>()}/{attachmentId}?include=[id,name,uri,thumbnailUri,general]";

            var response = await _endpoint.Get<Attachment>(url, null);

            // Data is returned as given, and DownloadAttachmentUseCase treats a null result as
            // "nothing to return".
            return response.Data;
        }
    }
}
