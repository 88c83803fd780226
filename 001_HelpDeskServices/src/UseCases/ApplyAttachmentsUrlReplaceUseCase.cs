/*
 * Each method rewrites a Description in place through AttachmentsUrlReplacer. The outgoing pair
 * needs the id of the owning request, while the incoming pair works on the text alone.
 */
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Implementation;

namespace HelpDesk.Services.UseCases
{
    /// <summary>
    /// Rewrites the attachment links in a description: to portal addresses on the way out, back
    /// to tracker addresses on the way in.
    /// </summary>
    [UseCase]
    public class ApplyAttachmentsUrlReplaceUseCase
    {
        private readonly AttachmentsUrlReplacer _attachmentsUrlReplacer;

        public ApplyAttachmentsUrlReplaceUseCase(AttachmentsUrlReplacer attachmentsUrlReplacer)
        {
            _attachmentsUrlReplacer = attachmentsUrlReplacer;
        }

        public void ApplyServiceDeskUrls(Request request)
        {
            // A request without an id keeps its description unchanged, because the outgoing
            // replacement takes the id as input.
            if (request.Id != null)
            {
                request.Description = _attachmentsUrlReplacer.ChangeToServiceDeskUrls(request.Id.Value, request.Description);
            }
        }

        public void ApplyServiceDeskUrls(Comment comment)
        {
            // For a comment the id comes from General; a comment with no General, or a General
            // with no id, is left unchanged.
            if (comment.General?.Id != null)
            {
                comment.Description = _attachmentsUrlReplacer.ChangeToServiceDeskUrls(comment.General.Id.Value, comment.Description);
            }
        }

        public void ApplyJalvarelUrls(SaveRequest request)
        {
            // Incoming text needs no id: links go back to tracker form whichever request they
            // belong to.
            request.Description = _attachmentsUrlReplacer.ChangeToJalvaRelUrls(request.Description);
        }

        public void ApplyJalvarelUrls(Comment comment)
        {
            comment.Description = _attachmentsUrlReplacer.ChangeToJalvaRelUrls(comment.Description);
        }
    }
}
