/*
 * Adds to an error reply a map from each key to its messages.
 */
using System.Collections.Generic;

namespace HelpDesk.Services.Interfaces.Network
{
    public interface IValidationErrorResponse : IErrorResponse
    {
        IDictionary<string, string[]> Errors { get; }
    }
}
