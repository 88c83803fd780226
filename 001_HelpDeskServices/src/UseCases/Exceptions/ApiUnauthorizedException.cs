/*
 * Exception for rejected credentials whose message points the user to the configured webmaster
 * location. It reports PreconditionFailed as its status code.
 */
using System.Net;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases.Exceptions
{
    public class ApiUnauthorizedException : PresentationException, IUseCaseException, IKnowTheStatusCode
    {
        public ApiUnauthorizedException(IHelpDeskAppConfig appConfig)
            : base("Service Desk was not able to connect to Jalvarel application. Please check security credentials or contact {0}".Fmt(appConfig.WebmasterLocation))
        {
        }
        public HttpStatusCode? StatusCode => HttpStatusCode.PreconditionFailed;
    }
}
