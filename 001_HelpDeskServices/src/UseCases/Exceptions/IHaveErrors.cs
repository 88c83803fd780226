/*
 * Exposes a map from keys to message arrays, plus an error type string.
 */
using System.Collections.Generic;

namespace HelpDesk.Services.UseCases.Exceptions
{
    public interface IHaveErrors
    {
        IDictionary<string, string[]> Errors { get; }
        string ErrorType { get; }
    }
}
