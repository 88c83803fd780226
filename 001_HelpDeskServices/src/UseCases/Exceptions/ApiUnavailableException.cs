/*
 * Exception for an unreachable remote application that keeps the underlying exception as its inner
 * exception. Its message points to the configured webmaster location, and it reports
 * RequestTimeout.
 */
using System;
using System.Net;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases.Exceptions
{
    public class ApiUnavailableException : PresentationException, IUseCaseException, IKnowTheStatusCode
    {
        public ApiUnavailableException(IHelpDeskAppConfig appConfig, Exception innerException)
            : base("Service Desk was not able to connect to Jalvarel application. Please check if Jalvarel is accessible or contact {0}".Fmt(appConfig.WebmasterLocation), innerException)
        {
        }
        public HttpStatusCode? StatusCode => HttpStatusCode.RequestTimeout;
    }
}
