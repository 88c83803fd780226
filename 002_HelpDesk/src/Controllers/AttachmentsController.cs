/*
 * Serves HTTP endpoints that return stored attachments and thumbnails as file downloads, accept
 * uploads either for a help-desk request or for the CKEditor rich-text editor, and delete
 * attachments. Each action passes its work to an injected use-case object and only turns the
 * result into an HTTP response. A null download result becomes 404, and a missing or empty form
 * file becomes 400. The three upload actions follow the same steps: take the first form file,
 * reject it if it is empty, read its name from the Content-Disposition header, then hand the name,
 * content type and stream to an upload use case.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;
using HelpDesk.Controllers.Base;
using HelpDesk.Services.Dto;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Net.Http.Headers;
using HelpDesk.Services.Implementation;
using HelpDesk.Mvc;

namespace HelpDesk.Controllers
{
    /// <summary>
    /// Each action's route template is appended to api/v1, so GetAttachment with requestId 5 and
    /// attachmentId 7 answers GET api/v1/request/5/attachment/7.
    /// </summary>
    [Route("api/v1")]
    [HandleUseCaseExceptions]
    public class AttachmentsController : AuthorizedController
    {
        private readonly DownloadAttachmentUseCase _downloadAttachmentUseCase;
        private readonly UploadAttachmentUseCase _uploadAttachmentUseCase;
        private readonly DeleteAttachmentUseCase _deleteAttachmentUseCase;
        private readonly AttachmentsUrlReplacer _attachmentsUrlReplacer;
        private readonly UploadCkEditorAttachmentUseCase _uploadCkEditorAttachmentUseCase;

        /// <summary>
        /// ASP.NET Core's dependency injection supplies these arguments when it creates the
        /// controller, and appConfig goes on to the AuthorizedController base.
        /// </summary>
        public AttachmentsController(
            IHelpDeskAppConfig appConfig,
            DownloadAttachmentUseCase downloadAttachmentUseCase,
            UploadAttachmentUseCase uploadAttachmentUseCase,
            DeleteAttachmentUseCase deleteAttachmentUseCase,
            AttachmentsUrlReplacer attachmentsUrlReplacer,
            UploadCkEditorAttachmentUseCase uploadCkEditorAttachmentUseCase)
            : base(appConfig)
        {
            _downloadAttachmentUseCase = downloadAttachmentUseCase;
            _uploadAttachmentUseCase = uploadAttachmentUseCase;
            _deleteAttachmentUseCase = deleteAttachmentUseCase;
            _attachmentsUrlReplacer = attachmentsUrlReplacer;
            _uploadCkEditorAttachmentUseCase = uploadCkEditorAttachmentUseCase;
        }

        /// <summary>
        /// Description: returns attachment
        /// </summary>
        /// <param name="requestId">RequestID for page context</param>
        /// <param name="attachmentId">Attachment identifier</param>
        /// <returns>type: File</returns>  
        [HttpGet("request/{requestId:int}/attachment/{attachmentId:int}", Name = "GetAttachment")]
        public async Task<IActionResult> GetAttachment(int requestId, int attachmentId)
        {
            // The int route constraints keep non-numeric ids from reaching this action, and both
            // ids go to the use case in the order attachment first, then request.
            var attachment = await _downloadAttachmentUseCase.DownloadAttachment(attachmentId, requestId);

            // Passing a file name to File sets a Content-Disposition header, so the browser saves
            // the download under the stored name.
            return attachment == null ? NotFound() : File(attachment.Content, attachment.ContentType, attachment.FileName);
        }

        
        /// <summary>
        /// Description: returns attachment thumbnail
        /// </summary>
        /// <param name="requestId">RequestID for page context</param>
        /// <param name="attachmentId">Attachment identifier</param>
        /// <returns>type: File</returns>  
        [HttpGet("request/{requestId:int}/attachment/{attachmentId:int}/thumbnail")]
        public async Task<IActionResult> GetAttachmentThumbnail(int requestId, int attachmentId)
        {
            // Works like GetAttachment but asks for the thumbnail, and a null result is likewise
            // turned into 404.
            var attachment = await _downloadAttachmentUseCase.DownloadAttachmentThumbnail(attachmentId, requestId);

            return attachment == null ? NotFound() : File(attachment.Content, attachment.ContentType, attachment.FileName);
        }

        /// <summary>
        /// Description: uploads attachment
        /// </summary>
        /// <param name="requestId">RequestID for page context</param>
        /// <returns>type: Attachment</returns> 
        [HttpPost("request/{requestId:int}/attachment")]
        [Authorize(Policy = "Guest-Disabled")]
        public async Task<IActionResult> PostAttachment(int requestId)
        {
            // Reading Request.Form parses the multipart body, and only the first file is used, so
            // any further files in the same form are ignored.
            var file = Request.Form.Files.FirstOrDefault();
            // A missing file and a zero-byte file both fall through to the 400 response below.
            if (file != null && file.Length > 0)
            {
                // RFC 2231 content dispostion encoding
                // Fixes Unicode file name problem
                var fileName = ContentDispositionHeaderValue.Parse(file.ContentDisposition).FileName.Trim('"', '\'');
                var attachment = await _uploadAttachmentUseCase.UploadAttachment(fileName, file.ContentType, file.OpenReadStream(), requestId);

                // An ObjectResult with no status code set is sent as 200, with the attachment
                // serialized as the body.
                return new ObjectResult(attachment);
            }

            return BadRequest("Invalid attachment data");
        }

        /// <summary>
        /// Description: uploads CKEditor attachment
        /// </summary>
        /// <returns>type: CkEditorUploadResult</returns> 
        [HttpPost("attachment")]
        [Authorize(Policy = "Guest-Disabled")]
        public async Task<IActionResult> PostCkEditorAttachment()
        {
            // This upload takes no request id, so the use case it calls gets only the name, type
            // and stream.
            var file = Request.Form.Files.FirstOrDefault();
            if (file != null && file.Length > 0)
            {
                // RFC 2231 content dispostion encoding
                // Fixes Unicode file name problem
                var fileName = ContentDispositionHeaderValue.Parse(file.ContentDisposition).FileName.Trim('"', '\'');
                var attachment = await _uploadCkEditorAttachmentUseCase.UploadAttachment(fileName, file.ContentType, file.OpenReadStream());

                // Uploaded equal to 1 marks success, and any other value returns the use-case
                // result with 400 so the editor still receives its Error details.
                return attachment.Uploaded != 1 ? BadRequest(attachment) : new ObjectResult(attachment);
            }
            else
            {
                // Builds the same result shape that a failed upload returns, with Uploaded set to
                // 0, so the editor always gets a body it can read.
                var attachment = new CkEditorUploadResult
                {
                    Uploaded = 0,
                    Error = new Error
                    {
                        Message = "Invalid attachment data"
                    }
                };

                return BadRequest(attachment);
            }
        }

        /// <summary>
        /// Description: uploads CKEditor attachment
        /// </summary>
        /// <returns>type: Html snippet</returns> 
        [HttpPost("attachment/quickupload")]
        [Authorize(Policy = "Guest-Disabled")]
        public async Task<IActionResult> PostCkEditorQuickUploadAttachment(int CkEditorFuncNum)
        {
            var file = Request.Form.Files.FirstOrDefault();
            if (file != null && file.Length > 0)
            {
                // RFC 2231 content dispostion encoding
                // Fixes Unicode file name problem
                var fileName = ContentDispositionHeaderValue.Parse(file.ContentDisposition).FileName.Trim('"', '\'');
                var attachment = await _uploadCkEditorAttachmentUseCase.UploadAttachment(fileName, file.ContentType, file.OpenReadStream());

                // The reply is an HTML script that calls the parent window's CKEditor callback
                // with the callback number and the new file's URL.
                var sb = new StringBuilder();
                sb.AppendLine("<script type=text/javascript>");
                // JavaScriptEncoder escapes quotes and angle brackets so the URL cannot close the
                // string literal, and a null URL becomes an empty string.
                var url = JavaScriptEncoder.Default.Encode(attachment.Url ?? string.Empty);
                // CkEditorFuncNum is an int, so interpolating it adds only digits; for example,
                // number 3 with url /a gives callFunction("3", "/a").
                sb.AppendLine($"window.parent.CKEDITOR.tools.callFunction(\"{CkEditorFuncNum}\", \"{url}\");");
                sb.AppendLine("</script>");
                return Content(sb.ToString(), "text/html");
            }

            // This failure returns plain text, not a script, so no editor callback runs.
            return BadRequest("Invalid attachment data");
        }

        /// <summary>
        /// Description: removes attachment
        /// </summary>
        /// <param name="requestId">RequestID for page context</param>
        /// <param name="attachmentId">Attachment identifier</param>
        /// <returns>No content</returns>
        [HttpDelete("request/{requestId:int}/attachment/{attachmentId:int}")]
        [Authorize(Policy = "Guest-Disabled")]
        public async Task<IActionResult> DeleteAttachment(int requestId, int attachmentId)
        {
            // Delete takes requestId first, the reverse of the download calls, and the 204 is sent
            // only after it completes.
            await _deleteAttachmentUseCase.Delete(requestId, attachmentId);
            return NoContent();
        }
        
        /// <summary>
        /// Description: downloads attachment without request context
        /// </summary>
        /// <param name="attachmentId">Attachment identifier</param>
        /// <returns>type: File</returns>  
        [HttpGet("attachment/{attachmentId:int}")]
        public async Task<IActionResult> DownloadFreeAttachment(int attachmentId)
        {
            // This download uses the use-case overload without a request id, and like the other
            // downloads it has no Guest-Disabled policy, unlike the upload and delete actions.
            var attachment = await _downloadAttachmentUseCase.DownloadAttachment(attachmentId);
            return attachment == null ? NotFound() : File(attachment.Content, attachment.ContentType, attachment.FileName);
        }
    }
}
