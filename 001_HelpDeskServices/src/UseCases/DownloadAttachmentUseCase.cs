/*
 * Serves an attachment's file or thumbnail only when the caller may see it. GetAttachment first
 * checks access to the given request, then loads the attachment's metadata and lets
 * CanReturnAttachment match its general against that request. Both public methods return null when
 * either check fails or the attachment has no Uri, and call the attachment client only otherwise.
 */
using System;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Implementation;
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class DownloadAttachmentUseCase
    {
        private readonly HasAccessToRequestUseCase _hasAccessToRequestUseCase;
        private readonly IAttachmentClient _attachmentClient;
        private readonly GetAttachmentUseCase _getAttachmentUseCase;

        public DownloadAttachmentUseCase(IAttachmentClient attachmentClient, GetAttachmentUseCase getAttachmentUseCase,
            HasAccessToRequestUseCase hasAccessToRequestUseCase)
        {
            _attachmentClient = attachmentClient;
            _getAttachmentUseCase = getAttachmentUseCase;
            _hasAccessToRequestUseCase = hasAccessToRequestUseCase;
        }

        public async Task<AttachmentFile> DownloadAttachment(int attachmentId, int? requestId = null)
        {
            var attachment = await GetAttachment(attachmentId, requestId);
            // A null attachment and an attachment without a Uri both end here as null, so the
            // client is never asked for bytes in those cases.
            return attachment?.Uri == null ? null : await _attachmentClient.GetAttachmentFile(attachment);
        }

        public async Task<AttachmentFile> DownloadAttachmentThumbnail(int attachmentId, int? requestId)
        {
            var attachment = await GetAttachment(attachmentId, requestId);
            return attachment?.Uri == null ? null : await _attachmentClient.GetAttachmentThumbnail(attachment);
        }

        private async Task<Attachment> GetAttachment(int attachmentId, int? requestId)
        {
            Attachment result;
            
            // A null requestId skips the access check, and CanReturnAttachment alone then decides.
            if (requestId != null && !await _hasAccessToRequestUseCase.Apply((int)requestId))
            {
                result = null;
            }

            else
            {
                var attachment = await _getAttachmentUseCase.GetAttachment(attachmentId);

                result = CanReturnAttachment(attachment, requestId) ? attachment : null;
            }
            
            return result;
        }

        private bool CanReturnAttachment(Attachment attachment, int? requestId)
        {
            // A null attachment also makes this true, so null passes through and is caught later
            // by the ?. on Uri.
            bool useBlankOrNullRequest = attachment?.General == null;

            // Example: a General with Id 7 and requestId 7 passes, but requestId 8 fails and the
            // attachment is withheld.
            bool generalInCorrectRequest = attachment?.General?.Id == requestId;

            if (useBlankOrNullRequest || generalInCorrectRequest)
            {
                return true;
            }
            
            return false;
        }
    }
}
