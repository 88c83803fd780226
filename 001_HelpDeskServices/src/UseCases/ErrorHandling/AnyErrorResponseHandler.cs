/*
 * Turns any error response into an ErrorResponseException. The body is parsed as JSON to get a
 * message and an optional nested error, and a body that is not JSON becomes the message itself.
 * CanHandle returns true for every response, so this handler acts as the catch-all.
 */
using HelpDesk.Services.UseCases.Exceptions;
using HelpDesk.Services.UseCases.ErrorHandling.Dtos;
using HelpDesk.Services.Interfaces;
using Newtonsoft.Json;

namespace HelpDesk.Services.UseCases.ErrorHandling
{
    public class AnyErrorResponseHandler : IResponseHandler
    {
        public bool CanHandle(IRestResponse response) => true;

        public void Handle(IRestResponse response)
        {
            // An empty body is handled earlier; a body that is not JSON is taken as the message.
            ServerError<BaseServerError> errorResponse;
            try
            {
                errorResponse = JsonConvert.DeserializeObject<ServerError<BaseServerError>>(response.RawContent);
            }
            catch (JsonException)
            {
                // On this path InnerException and Error are both null, so Details ends up null.
                errorResponse = new ServerError<BaseServerError> { Message = response.RawContent };
            }
            // The nested InnerException is preferred over Error, and Details stays null when
            // neither is present.
            var innerException = errorResponse.InnerException ?? errorResponse.Error;
            throw new ErrorResponseException(new ErrorResponse
            {
                Message = errorResponse.Message,
                Details =innerException?.Message
            });
        }
    }
}
