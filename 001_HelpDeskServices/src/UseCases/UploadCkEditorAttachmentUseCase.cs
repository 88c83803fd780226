/*
 * Adapts an attachment upload to the result shape CkEditor expects. It reports success or failure
 * in the result instead of throwing.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Implementation;
using HelpDesk.Services.Dto;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class UploadCkEditorAttachmentUseCase
    {
        private readonly UploadAttachmentUseCase _uploadAttachmentUseCase;
        private readonly AttachmentsUrlReplacer _attachmentsUrlReplacer;

        public UploadCkEditorAttachmentUseCase(UploadAttachmentUseCase uploadAttachmentUseCase, AttachmentsUrlReplacer attachmentsUrlReplacer)
        {
            _uploadAttachmentUseCase = uploadAttachmentUseCase;
            _attachmentsUrlReplacer = attachmentsUrlReplacer;
        }

        public async Task<CkEditorUploadResult> UploadAttachment(string fileName, string contentType, Stream stream)
        {
            // Any exception from the upload or URL rewrite is caught. The caller then gets
            // Uploaded = 0 with a fixed message, and the exception details are lost.
            try
            {
                var attachment = await _uploadAttachmentUseCase.UploadAttachment(fileName, contentType, stream);

                // The attachment's URI is rewritten by the replacer before it is returned to the
                // editor.
                return new CkEditorUploadResult
                {
                    Uploaded = 1,
                    Url = _attachmentsUrlReplacer.ChangeToFreeServiceDeskUrl(attachment.Uri.ToString()),
                };
            }
            catch
            {
                return new CkEditorUploadResult
                {
                    Uploaded = 0,
                    Error = new Error
                    {
                        Message = "Attachment Upload failed. Please try again"
                    }
                };
            }
        }
    }
}
