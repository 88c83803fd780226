/*
 * Catches responses whose body begins with a markup tag. It logs the status code and the full raw
 * body, then throws an ErrorResponseException that tells the user to check the connection
 * configuration.
 */
using System.Text.RegularExpressions;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases.ErrorHandling.Dtos;
using HelpDesk.Services.UseCases.Exceptions;
using Microsoft.Extensions.Logging;
using System;

namespace HelpDesk.Services.UseCases.ErrorHandling
{
    public class UnexpectedHtmlResponseHandler : IResponseHandler
    {
        private readonly ILogger _responseHandlerLogger;
        public UnexpectedHtmlResponseHandler(ILogger responseHandlerLogger)
        {
            _responseHandlerLogger = responseHandlerLogger;
        }

        public bool CanHandle(IRestResponse response)
        {
            // The pattern matches only at the start of the body, so "<html>" or "<!DOCTYPE html>"
            // matches while JSON starting with "{" does not.
            return Regex.IsMatch(response.RawContent, "^<[^>]+>");
        }

        public void Handle(IRestResponse response)
        {
            // The full body is logged before throwing, because the exception keeps only the status
            // code.
            _responseHandlerLogger.LogError($"Unexpected HTML response from application with status code {response.StatusCode}: {Environment.NewLine}{response.RawContent}");
            var errResponse = new ErrorResponse
            {
                Message = "Sorry, Service Desk has received unexpected response from Jalvarel. Please check your Service Desk connection configuration and make sure Jalvarel instance is working",
                Details = $"Jalvarel response code: {response.StatusCode}"
            };

            throw new ErrorResponseException(errResponse);
        }
    }
}
