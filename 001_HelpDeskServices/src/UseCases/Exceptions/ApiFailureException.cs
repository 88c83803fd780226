/*
 * Exception for a failed API call whose message names the received status code. StatusCode itself
 * reports BadRequest.
 */
using System.Net;
using HelpDesk.Services.Extensions;

namespace HelpDesk.Services.UseCases.Exceptions
{
    public class ApiFailureException : PresentationException, IUseCaseException, IKnowTheStatusCode
    {
        public ApiFailureException(HttpStatusCode statusCode)
            : base("API failure {0}".Fmt(statusCode))
        {
        }
        public HttpStatusCode? StatusCode => HttpStatusCode.BadRequest;
    }
}
