/*
 * Records the current user's vote on a request as a requester attachment, after checking that the
 * user is allowed to vote.
 */
using System;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases.Asserts;
using HelpDesk.Services.UseCases.Exceptions;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class VoteRequestUseCase 
    {
        private readonly IUserData _userData;
        private readonly IRepository _repository;
        private readonly AssertCurrentUserCanVoteRequestUseCase _assertCanVoteRequest;
        public VoteRequestUseCase(IUserData userData, IRepository repository, AssertCurrentUserCanVoteRequestUseCase assertCanVoteRequest)
        {
            _userData = userData;
            _repository = repository;
            _assertCanVoteRequest = assertCanVoteRequest;
        }

        public async Task Vote(int requestId)
        {
            // The attach step runs only after this awaited check completes without throwing.
            await _assertCanVoteRequest.Assert(requestId);
            // Id is nullable, so Value throws InvalidOperationException if no current user id is
            // set.
            await _repository.Attach<Request, Requester>(requestId, _userData.Id.Value);
        }
    }
}
