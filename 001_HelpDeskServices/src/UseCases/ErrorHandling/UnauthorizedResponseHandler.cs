/*
 * Turns any HTTP 401 response into an ApiUnauthorizedException built from the app configuration,
 * stopping the call.
 */
using System.Net;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases.Exceptions;

namespace HelpDesk.Services.UseCases.ErrorHandling
{
    internal class UnauthorizedResponseHandler : IResponseHandler
    {
        private readonly IHelpDeskAppConfig _appConfig;

        public UnauthorizedResponseHandler(IHelpDeskAppConfig appConfig)
        {
            _appConfig = appConfig;
        }

        public bool CanHandle(IRestResponse response)
        {
            return response.StatusCode == HttpStatusCode.Unauthorized;
        }

        public void Handle(IRestResponse response)
        {
            // This handler always throws, so callers never go on after a 401.
            throw new ApiUnauthorizedException(_appConfig);
        }
    }
}
