/*
 * Wraps a server error response in an exception that reports BadRequest and can expose per-field
 * validation errors.
 */
using System.Collections.Generic;
using System.Net;
using HelpDesk.Services.UseCases.ErrorHandling.Dtos;
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.UseCases.Exceptions
{
    public class ErrorResponseException : PresentationException, IUseCaseException, IKnowTheStatusCode
    {
        public ErrorResponseException(string message)
            : this(new ErrorResponse()
            {
                Message = message,
            })
        {
        }

        public ErrorResponseException(IErrorResponse errorResponse)
            : base (errorResponse.Message ??  "Something weird happened. Please contact our support to identify the issue and fix it.")
        {
            ErrorResponse = errorResponse;
        }
        
        private IErrorResponse ErrorResponse { get; }

        /// <summary>
        /// Errors come from the response only when it implements IValidationErrorResponse and its
        /// Errors is non-null. Otherwise the base Errors are used.
        /// </summary>
        public override IDictionary<string, string[]> Errors => (ErrorResponse as IValidationErrorResponse)?.Errors ?? base.Errors;
        public HttpStatusCode? StatusCode => HttpStatusCode.BadRequest;
    }
}
