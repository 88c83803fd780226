/*
 * Signals a missing item, reports HTTP 404, and exposes its message as the single error it
 * inherits from PresentationException.
 */
using System.Net;
using HelpDesk.Services;
using HelpDesk.Services.UseCases;

namespace HelpDesk.Services.UseCases.Exceptions
{
    public class ItemNotFoundException : PresentationException, IUseCaseException, IKnowTheStatusCode
    {
        public ItemNotFoundException(string message) : base(message)
        {
        }

        public HttpStatusCode? StatusCode
            => HttpStatusCode.NotFound;
    }
}
