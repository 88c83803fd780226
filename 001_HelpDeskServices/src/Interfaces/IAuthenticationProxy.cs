/*
 * Looks up a user's data from an email and password, returning a use-case result.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Dto;
using HelpDesk.Services.UseCases;

namespace HelpDesk.Services.Interfaces
{
    public interface IAuthenticationProxy
    {
        Task<AuthenticationUseCase.UseCaseResult<UserBase>> TryGetUserData(string email, string password);
    }
}
