/*
 * Guards editing of requests. For a request that already has an Id, it loads the stored request
 * and throws ActionForbiddenException with the caller's message unless its owner is the current
 * user.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases.Exceptions;

namespace HelpDesk.Services.UseCases.Asserts
{
    [UseCase]
    public class AssertUserIsEditingOwnRequestUseCase
    {
        private readonly IUserData _userData;
        private readonly GetRequestsUseCase _getRequestsUseCase;

        public AssertUserIsEditingOwnRequestUseCase(IUserData userData, GetRequestsUseCase getRequestsUseCase)
        {
            _userData = userData;
            _getRequestsUseCase = getRequestsUseCase;
        }

        public virtual async Task Assert(RequestBase request, string inCaseUserDoesNotHavePermissions)
        {
            // A request without an Id is being created, not edited, so it skips the ownership
            // check entirely.
            if (request.Id != null)
            {
                // A null second argument is passed to GetById here. If the lookup returns null,
                // reading Owner throws.
                var existingRequest = await _getRequestsUseCase.GetById(request.Id.Value, null);
                if (existingRequest.Owner.Id != _userData.Id)
                {
                    throw new ActionForbiddenException(inCaseUserDoesNotHavePermissions);
                }
            }
        }
    }
}
