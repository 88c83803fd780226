/*
 * Handles error responses whose body is null, empty or whitespace by throwing ApiFailureException
 * with the response's status code.
 */
using HelpDesk.Services.UseCases.Exceptions;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases.ErrorHandling
{
    internal class EmptyBodyErrorResponseHandler : IResponseHandler
    {
        public bool CanHandle(IRestResponse response) => string.IsNullOrWhiteSpace(response.RawContent);

        public void Handle(IRestResponse response)
        {
            throw new ApiFailureException(response.StatusCode);
        }
    }
}
