/*
 * Guards the vote action. It awaits the request-access check and throws ActionForbiddenException
 * when access is denied, so callers go on only for requests the user can reach.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.UseCases.Exceptions;

namespace HelpDesk.Services.UseCases.Asserts
{
    [UseCase]
    public class AssertCurrentUserCanVoteRequestUseCase
    {
        private readonly HasAccessToRequestUseCase _hasAccessToRequestUseCase;

        public AssertCurrentUserCanVoteRequestUseCase(HasAccessToRequestUseCase hasAccessToRequestUseCase)
        {
            _hasAccessToRequestUseCase = hasAccessToRequestUseCase;
        }

        public virtual async Task Assert(int requestId)
        {
            bool hasAccess = await _hasAccessToRequestUseCase.Apply(requestId);
            // A false result from Apply is turned into an exception. Callers use the awaited
            // Assert as a gate, not as a boolean.
            if (!hasAccess)
            {
                throw new ActionForbiddenException("You are not allowed to vote this request");
            }
        }
    }
}
