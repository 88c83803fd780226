using HelpDesk.Services.UseCases.Exceptions;
using HelpDesk.Services.UseCases.ErrorHandling.Dtos;
using HelpDesk.Services.Interfaces;
using Newtonsoft.Json;

namespace HelpDesk.Services.UseCases.ErrorHandling
{
    public class AnyErrorResponseHandler : IResponseHandler
    {
        /// <summary>
        /// Accepts every response, so it must be tried after the more specific handlers.
        /// </summary>
        public bool CanHandle(IRestResponse response) => true;

        public void Handle(IRestResponse response)
        {
            // Assumes a JSON body; an empty or non-JSON body is expected to be handled earlier.
            var errorResponse = JsonConvert.DeserializeObject<ServerError<BaseServerError>>(response.RawContent);
            // Prefers the inner exception for details, falling back to the error field.
            var innerException = errorResponse.InnerException ?? errorResponse.Error;
            throw new ErrorResponseException(new ErrorResponse
            {
                Message = errorResponse.Message,
                Details =innerException?.Message
            });
        }
    }
}
