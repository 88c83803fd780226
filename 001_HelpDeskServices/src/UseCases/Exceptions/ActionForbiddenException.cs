/*
 * Signals a forbidden use-case action and reports HTTP 403 through StatusCode.
 */
using System.Net;

namespace HelpDesk.Services.UseCases.Exceptions
{
    public class ActionForbiddenException : PresentationException, IUseCaseException, IKnowTheStatusCode
    {
        public ActionForbiddenException(string message) : base(message)
        {
        }

        /// <summary>
        /// This is a fixed value that is never null, despite the nullable type.
        /// </summary>
        public HttpStatusCode? StatusCode => HttpStatusCode.Forbidden;
    }
}
