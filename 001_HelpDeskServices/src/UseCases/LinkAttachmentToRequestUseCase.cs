/*
 * Links an existing attachment to a request by saving, through the repository, an Attachment stub
 * that carries only the two ids.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases.Exceptions;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class LinkAttachmentToRequestUseCase
    {
        private readonly IRepository _repository;

        public LinkAttachmentToRequestUseCase(IRepository repository)
        {
            _repository = repository;
        }

        public async Task<Attachment> Link(int attachmentId, int requestId)
        {
            // Only Id and the request id under General are set, so the repository gets no other
            // attachment fields.
            var attachment = new Attachment
            {
                Id = attachmentId,
                General = new Request{Id = requestId}
            };
            return await _repository.Save(attachment);
        }     
    }
}
