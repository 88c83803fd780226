/*
 * Removes the current user's vote on a request by detaching the link between the Request and the
 * Requester whose key is the current user's id from IUserData.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class UnvoteRequestUseCase
    {
        private readonly IUserData _userData;
        private readonly IRepository _repository;

        public UnvoteRequestUseCase(IUserData userData, IRepository repository)
        {
            _userData = userData;
            _repository = repository;
        }

        public async Task Unvote(int requestId)
        {
            // requestId names the request and the current user's id names the requester. No link
            // is made or checked first; the repository's Detach does all the work.
            await _repository.Detach<Request, Requester>(requestId, _userData.Id.Value);
        }
    }
}
