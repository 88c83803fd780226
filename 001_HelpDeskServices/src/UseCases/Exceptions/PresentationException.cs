/*
 * Base exception that exposes its message as an error map with a general error type.
 */
using System;
using System.Collections.Generic;
using HelpDesk.Services;
using HelpDesk.Services.UseCases;

namespace HelpDesk.Services.UseCases.Exceptions
{
    public class PresentationException : Exception, IHaveErrors
    {
        public PresentationException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Builds a new dictionary on every read, holding the message as the only entry under an
        /// empty key.
        /// </summary>
        public virtual IDictionary<string, string[]> Errors
            => new Dictionary<string, string[]>
            {
                {string.Empty, new[] {Message}}
            };

        public virtual string ErrorType
            => "GeneralError";
    }
}
