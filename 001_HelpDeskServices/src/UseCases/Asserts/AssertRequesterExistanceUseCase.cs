/*
 * Guards actions that need an existing requester account. It looks the id up first among
 * requesters and then among users, and throws ActionForbiddenException if neither lookup finds it.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.UseCases.Exceptions;

namespace HelpDesk.Services.UseCases.Asserts
{
    [UseCase]
    public class AssertRequesterExistanceUseCase
    {

        private readonly GetRequestersUseCase _getRequestersUseCase;
        private readonly GetUsersUseCase _getUsersUseCase;

        public AssertRequesterExistanceUseCase(GetRequestersUseCase getRequestersUseCase,
            GetUsersUseCase getUsersUseCase)
        {
            _getRequestersUseCase = getRequestersUseCase;
            _getUsersUseCase = getUsersUseCase;
        }

        public virtual async Task Assert(int? requesterId)
        {
            // A null requesterId leaves this flag false, so a missing id is rejected the same way
            // as an unknown one.
            bool isRequesterExists = false;

            if (requesterId != null)
            {
                var requester = await _getRequestersUseCase.GetById(requesterId.Value);
                isRequesterExists = requester != null;

                if (!isRequesterExists)
                {
                    // The users lookup runs only when the requester lookup returns null, so an id
                    // found in either source passes.
                    var user = await _getUsersUseCase.GetById(requesterId.Value);
                    isRequesterExists = user != null;
                }
            }

            if (!isRequesterExists)
            {
                throw new ActionForbiddenException("Requester account does not exist");
            }
        }
    }
}
