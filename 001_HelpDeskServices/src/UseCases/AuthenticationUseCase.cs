/*
 * Signs a user in by first trying the TpUser authentication URL and, only if that fails,
 * validating the credentials as a requester; on success it loads the matching user or requester
 * record. It also forwards forgot-password token requests, token validation and password resets to
 * their URLs, and saves new requesters. Two endpoints are used: the plain one, whose raw body and
 * status code are inspected here, and the response-handling one, whose deserialized Data is read.
 * Requester notifications are switched off around each requester save and switched back on
 * afterwards.
 */
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.Interfaces.Network;
using System.Threading.Tasks;
using HelpDesk.Services.Extensions;
using System.Text.RegularExpressions;
using IApiUrls = HelpDesk.Services.Interfaces.Network.IApiUrls;
using IEndpoint = HelpDesk.Services.Interfaces.Network.IEndpoint;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class AuthenticationUseCase
    {
        private readonly IResponseHandlingEndpoint _responseHandlingEndpoint;
        private readonly IEndpoint _endpoint;
        private readonly IRepository _repository;
        private readonly IApiUrls _urls;
        private readonly GetRequestersUseCase _getRequestersUseCase;
        private readonly GetUsersUseCase _getUsersUseCase;
        private DisableRequesterNotificationsUseCase _disableNotificationsUseCase;

        public AuthenticationUseCase(IResponseHandlingEndpoint responseHandlingEndpoint, IEndpoint endpoint,
            IRepository repository, IApiUrls urls, GetRequestersUseCase getRequestersUseCase,
            GetUsersUseCase getUsersUseCase, DisableRequesterNotificationsUseCase disableNotificationsUseCase)
        {
            _urls = urls;
            _endpoint = endpoint;
            _repository = repository;
            _getRequestersUseCase = getRequestersUseCase;
            _getUsersUseCase = getUsersUseCase;
            _disableNotificationsUseCase = disableNotificationsUseCase;
            _responseHandlingEndpoint = responseHandlingEndpoint;
        }

        /// <summary>
        /// A TpUser success is returned as is; otherwise the requester attempt's result is
        /// returned, so a failure of both gives Success false and Data null.
        /// </summary>
        public async Task<UseCaseResult<UserBase>> TryGetUserData(string email, string password)
        {
            var userResult = await AuthorizeTpUser(email, password);

            return userResult.Success
                ? userResult
                : await AuthorizeRequester(email, password);
        }

        public async Task RequestForgotPasswordToken(string email)
        {
            await _responseHandlingEndpoint.Post<object>(_urls.RequestForgotTokenUrl, new
            {
                Email = email
            });
        }

        public async Task ValidateForgotPasswordToken(System.Guid token)
        {
            await _responseHandlingEndpoint.Post<object>(_urls.ValidateForgotTokenUrl, new
            {
                Token = token
            });
        }

        public async Task<SetNewPasswordResponse> SetNewPassword(System.Guid token, string password)
        {
            // The anonymous object's second property takes its name from the variable, so it is
            // sent as "password" next to "Token".
            var response = await _responseHandlingEndpoint.Post<SetNewPasswordResponse>(_urls.ResetPasswordUrl, new
            {
                Token = token,
                password
            });
            // Only the deserialized body is returned, not the status of the call.
            return response.Data;
        }

        public async Task CreateRequester(Requester requester)
        {
            // Notifications stay off only for the save, and are turned on again even if it throws.
            await _disableNotificationsUseCase.DisableRequesterNotifications();
            try
            {
                await _repository.Save(requester);
            }
            finally
            {
                await _disableNotificationsUseCase.EnableRequesterNotifications();
            }
        }

        /// <summary>
        /// Uses the plain endpoint rather than the response-handling one, because success is
        /// decided below from the raw content and the status code.
        /// </summary>
        private async Task<UseCaseResult<UserBase>> AuthorizeTpUser(string username, string password)
        {
            var responseData = await _endpoint.Post<object>(_urls.TpUserAuthenticationUrl, new
                {
                    Login = username,
                    password
                });

            // Both checks must pass. For example, a 200 response whose body begins with "<html>"
            // counts as a failure, because the pattern matches a tag at the very start of the
            // content.
            var success = !Regex.IsMatch(responseData.RawContent, "^<[^>]+>") && responseData.StatusCode.IsSuccessful();

            return new UseCaseResult<UserBase>
            {
                Success = success,
                Data = success ? await _getUsersUseCase.GetByLoginOrEmail(username) : null,
            };
        }

        private async Task<UseCaseResult<UserBase>> AuthorizeRequester(string email, string password)
        {
            var responseData = await _responseHandlingEndpoint.Post<CredentialValidationModel>(_urls.RequesterAuthenticationUrl, new
            {
                Email = email,
                password
            });

            // The requester path relies entirely on the IsValid flag in the body and does not look
            // at the status code here.
            var credentialValidation = responseData.Data.IsValid;

            return new UseCaseResult<UserBase>
            {
                Success = credentialValidation,
                Data = credentialValidation ? await _getRequestersUseCase.GetByEmail(email) : null,
            };
        }

        /// <summary>
        /// Holds only the flag read from the requester authentication response.
        /// </summary>
        private class CredentialValidationModel
        {
            public bool IsValid { get; set; }
        }

        /// <summary>
        /// In both authorization paths, Data is set only when Success is true and is null
        /// otherwise.
        /// </summary>
        public class UseCaseResult<TData>
        {
            public bool Success { get; set; }
            public TData Data { get; set; }
        }
    }
}
