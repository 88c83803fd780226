/*
 * Error response that also carries string messages grouped under string keys, for validation
 * failures.
 */
using HelpDesk.Services.Interfaces.Network;
using System.Collections.Generic;

namespace HelpDesk.Services.UseCases.ErrorHandling.Dtos
{
    public class EntityErrorResponse : ErrorResponse, IValidationErrorResponse
    {
        public IDictionary<string, string[]> Errors { get; set; }
    }
}
