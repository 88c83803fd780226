/*
 * Exposes an HTTP status code that may be null when none is known.
 */
using System.Net;

namespace HelpDesk.Services.UseCases.Exceptions
{
    public interface IKnowTheStatusCode
    {
        HttpStatusCode? StatusCode { get; }
    }
}
