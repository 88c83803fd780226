/*
 * Error payload shape derived from BaseServerError. Its details map each string key to an array of
 * broken-rule messages.
 */
using System.Collections.Generic;

namespace HelpDesk.Services.UseCases.ErrorHandling.Dtos
{
    public class EntityValidationException : BaseServerError
    {
        public EntityValidationExceptionDetails Details { get; set; }
    }

    public class EntityValidationExceptionDetails
    {
        public IReadOnlyDictionary<string, string[]> BrokenRules { get; set; }
    }
}
