/*
 * Deletes an attachment only after confirming that the current user may edit the request it
 * belongs to. Delete loads the request, runs the ownership assertion, checks that the attachment
 * id is listed on that request, and only then calls the attachment client.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Implementation;
using HelpDesk.Services.UseCases.Asserts;
using HelpDesk.Services.UseCases.Exceptions;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class DeleteAttachmentUseCase
    {
        private readonly TpAttachmentClient _tpAttachmentClient;
        private readonly GetRequestsUseCase _getRequestsUseCase;
        private readonly AssertUserIsEditingOwnRequestUseCase _assertUserIsEditingOwnRequestUseCase;

        public DeleteAttachmentUseCase(TpAttachmentClient tpAttachmentClient, 
            GetRequestsUseCase getRequestsUseCase,
            AssertUserIsEditingOwnRequestUseCase assertUserIsEditingOwnRequestUseCase)
        {
            _tpAttachmentClient = tpAttachmentClient;
            _getRequestsUseCase = getRequestsUseCase;
            _assertUserIsEditingOwnRequestUseCase = assertUserIsEditingOwnRequestUseCase;
        }

        public async Task Delete(int requestId, int attachmentId)
        {
            Request request = await _getRequestsUseCase.GetById(requestId);
            // An unknown request id returns null here, and the call then ends without error and
            // without deleting anything.
            if (request != null)
            {
                await _assertUserIsEditingOwnRequestUseCase.Assert(request, "You are not allowed to delete this attachment");
                // A null Attachments list makes ?.Any yield null, which is not true, so it is
                // refused just like an attachment id that belongs to another request.
                if (request.Attachments?.Any(attachment => attachment.Id == attachmentId) != true)
                {
                    throw new ActionForbiddenException("You are not allowed to delete this attachment");
                }
                // Reached only after both checks pass, so the client is never asked to delete an
                // attachment from outside this request.
                await _tpAttachmentClient.DeleteAttachment(attachmentId);
            }
        }
    }
}
