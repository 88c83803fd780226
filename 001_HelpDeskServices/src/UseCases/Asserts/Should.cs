/*
 * Callers check input through the one shared instance, as in Should.Be.NotNull(value, message).
 */
using System.Collections.Generic;
using System.Linq;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.UseCases.Exceptions;

namespace HelpDesk.Services.UseCases.Asserts
{
    /// <summary>
    /// Input checks; a failed one throws ErrorResponseException with its message (400).
    /// </summary>
    public class Should
    {
        public static readonly Should Be = new Should();

        public void NotNull(object value, string message)
        {
            if (value == null)
            {
                throw new ErrorResponseException(message);
            }
        }

        public void InSet<T>(IdHolder item, IEnumerable<T> set) where T : IdHolder
        {
            // Fails when the item or its id is null, or when no member of set has the same id. For
            // example, Priority 9 checked against ids {1, 2} throws with the message "Priority 9
            // is not one of the allowed values".
            if (item?.Id == null || !set.Any(member => member.Id == item.Id))
            {
                throw new ErrorResponseException("{0} {1} is not one of the allowed values".Fmt(item?.GetType().Name ?? "Value", item?.Id));
            }
        }
    }
}
