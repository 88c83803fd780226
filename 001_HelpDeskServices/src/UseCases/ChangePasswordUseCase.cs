/*
 * Runs the forgotten-password flow by posting to three endpoint URLs: request a token by email,
 * validate a token, then set a new password with that token.
 */
using System;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces.Network;
using HelpDesk.Services.Interfaces;
using IApiUrls = HelpDesk.Services.Interfaces.Network.IApiUrls;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class ChangePasswordUseCase
    {
        private readonly IResponseHandlingEndpoint _responseHandlingEndpoint;
        private readonly IApiUrls _urls;
        
        public ChangePasswordUseCase(IResponseHandlingEndpoint responseHandlingEndpoint,
                                     IApiUrls urls)
        {
            _responseHandlingEndpoint = responseHandlingEndpoint;
            _urls = urls;
        }

        public async Task RequestForgotPasswordToken(string email)
        {
            // Posts an anonymous object, so the body has a single property named email; the
            // response is discarded.
            await _responseHandlingEndpoint.Post<object>(_urls.RequestForgotTokenUrl, new { email });
        }

        public async Task ValidateForgotPasswordToken(Guid token)
        {
            await _responseHandlingEndpoint.Post<object>(_urls.ValidateForgotTokenUrl, new { token });
        }

        public async Task<SetNewPasswordResponse> SetNewPassword(Guid token, string password)
        {
            // Only the response's Data is returned to the caller.
            var response = await _responseHandlingEndpoint.Post<SetNewPasswordResponse>(_urls.ResetPasswordUrl, new { token, password });
            return response.Data;
        }
    }
}
