/*
 * Stores a new logo and records its file name in the help desk config. A name is generated from
 * the content type and account, non-SVG images are resized, the file is uploaded, and the config
 * is saved only after the upload completes.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Implementation.Hosting;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class UploadLogoUseCase
    {
        private readonly IFileStorage _fileStorage;
        private readonly SaveHelpDeskConfigUseCase _saveConfigUseCase;
        private readonly IAccountNameProvider _nameProvider;
        private readonly ResizeLogoUseCase _resizeLogoUseCase;

        public UploadLogoUseCase(IFileStorage fileStorage, SaveHelpDeskConfigUseCase saveConfigUseCase, IAccountNameProvider nameProvider, ResizeLogoUseCase resizeLogoUseCase)
        {
            _fileStorage = fileStorage;
            _saveConfigUseCase = saveConfigUseCase;
            _nameProvider = nameProvider;
            _resizeLogoUseCase = resizeLogoUseCase;
        }

        public async Task<string> Upload(string contentType, MemoryStream stream)
        {
            var fileName = GenerateFileName(contentType);

            // The check for "svg" is a case-sensitive substring match, so "image/svg+xml" skips
            // resizing. The using disposes the resized stream, or the caller's stream when there
            // is no resizing.
            using (var resizedStream = contentType.IndexOf("svg") < 0 ? _resizeLogoUseCase.ResizeImage(stream) : stream)
            {
                var file = new Dto.File
                {
                    FileName = fileName,
                    ContentType = contentType,
                    Content = resizedStream
                };

                await _fileStorage.Upload(file);
            }

            // The config is changed only after a successful upload, so a failed upload leaves the
            // old logo name in place.
            _saveConfigUseCase.UpdateFieldAndSave("LogoFileName", fileName);

            return fileName;
        }

        private string GenerateFileName(string contentType)
        {
            // The text after the first '/' becomes the extension: "image/png" gives "png" and
            // "image/svg+xml" gives "svg+xml". With no '/', the whole content type is used.
            var ext = contentType.Substring(contentType.IndexOf('/') + 1);

            var accountFolderName = _nameProvider.AccountName.ToLower();

            // The lowercased account name plus a new GUID gives a unique name, such as
            // "<account>_logo_<guid>.png".
            return $"{accountFolderName}_logo_{Guid.NewGuid()}.{ext}";
        }
    }
}
