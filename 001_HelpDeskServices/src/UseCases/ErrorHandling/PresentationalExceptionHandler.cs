/*
 * Handles JSON error bodies whose Type is exactly "Presentational", compared case-sensitively. It
 * rethrows them as an ErrorResponseException that carries per-field messages.
 */
using System.Linq;
using HelpDesk.Services.UseCases.Exceptions;
using HelpDesk.Services.UseCases.ErrorHandling.Dtos;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases.ErrorHandling.Dtos.Presentational;
using Newtonsoft.Json;

namespace HelpDesk.Services.UseCases.ErrorHandling
{
    public class PresentationalExceptionHandler : IResponseHandler
    {
        public bool CanHandle(IRestResponse errorResponse)
        {
            // The body is parsed once here and again in Handle; a null parse result or a body that
            // is not JSON makes this false.
            try
            {
                return string.Equals(JsonConvert.DeserializeObject<ServerError<BaseServerError>>(errorResponse.RawContent)?.Type, "Presentational");
            }
            catch (JsonException)
            {
                return false;
            }
        }

        public void Handle(IRestResponse response)
        {
            // The body is parsed again into the richer PresentationalError shape, which carries
            // the per-item details.
            var error = JsonConvert.DeserializeObject<PresentationalError>(response.RawContent);

            // Item messages are grouped by FieldPath.Column, and items without a FieldPath go
            // under the empty-string key. For example, two "Name" items and one item without a
            // path give {"Name": [m1, m2], "": [m3]}.
            throw new ErrorResponseException(new EntityErrorResponse()
            {
                Message = error.Message,
                Errors = error.Details.Items
                                .GroupBy(k => k.FieldPath?.Column ?? string.Empty, el => el.Message.Value)
                                .ToDictionary(k => k.Key, v=>v.ToArray()),
            });
        }
    }
}
