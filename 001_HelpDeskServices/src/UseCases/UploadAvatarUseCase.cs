/*
 * Uploads a user's avatar and then asks the server to crop it. Both requests are made while the
 * in-memory copy of the image is still open.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Implementation;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces.Network;
using HelpDesk.Services.UseCases.Exceptions;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class UploadAvatarUseCase
    {
        private readonly TpFileClient _tpFileClient;
        private readonly IEndpoint _endpoint;

        public UploadAvatarUseCase(TpFileClient tpFileClient, IEndpoint endpoint)
        {
            _tpFileClient = tpFileClient;
            _endpoint = endpoint;
        }

        public async Task Upload(int userId, string contentType, Stream stream, CropRectangle crop)
        {
            // A MemoryStream argument is reused directly, and any other stream is first copied
            // into a new one. Either way the memory stream is disposed when this block ends.
            using (var memoryStream = stream as MemoryStream ?? new MemoryStream())
            {
                // A non-memory input stream is disposed right after its content has been copied.
                if (!ReferenceEquals(memoryStream, stream))
                    using (stream)
                        await stream.CopyToAsync(memoryStream);

                var file = new Dto.File
                {
                    FileName = "avatar.jpg",
                    ContentType = contentType,
                    Content = memoryStream
                };

                var uploadPath = $"avatar.ashx?UserID={userId}";
                await _tpFileClient.UploadFile<AvatarUploadResult>(uploadPath, file);

                // The crop request runs only after the upload has finished. It targets the
                // temporary upload with the rectangle's X, Y, Width and Height.
                var path = $"avatar.ashx?UserID={userId}&source=temp&operation=crop&x={crop.X}&y={crop.Y}&width={crop.Width}&height={crop.Height}";
                await _endpoint.Get<object>(path);
            }
        }
    }
}
