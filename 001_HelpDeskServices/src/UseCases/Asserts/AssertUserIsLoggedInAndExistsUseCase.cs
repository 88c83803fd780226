/*
 * Guards actions that need a signed-in account. It rejects guests with the caller's message, then
 * delegates to AssertRequesterExistanceUseCase to confirm that the current user's id exists as a
 * requester or user.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases.Exceptions;

namespace HelpDesk.Services.UseCases.Asserts
{
    [UseCase]
    public class AssertUserIsLoggedInAndExistsUseCase
    {
        private readonly IUserData _userData;
        private readonly AssertRequesterExistanceUseCase _assertRequesterExistanceUseCase;

        public AssertUserIsLoggedInAndExistsUseCase(IUserData userData,
            AssertRequesterExistanceUseCase assertRequesterExistanceUseCase)
        {
            _userData = userData;
            _assertRequesterExistanceUseCase = assertRequesterExistanceUseCase;
        }

        public virtual async Task Assert(string inCaseUserIsGuest)
        {
            if (_userData.IsGuest)
            {
                throw new ActionForbiddenException(inCaseUserIsGuest);
            }
            // The guest check runs first, so guests fail with the caller-supplied message rather
            // than the generic "does not exist" one.
            await _assertRequesterExistanceUseCase.Assert(_userData.Id);
        }
    }
}
