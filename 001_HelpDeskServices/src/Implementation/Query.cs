/*
 * Builds field-selection strings from small helpers: Path joins segments with dots, BuildSelect
 * wraps comma-joined names in braces, and Field prefixes a value with "name:".
 */
using HelpDesk.Services.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace HelpDesk.Services.Implementation
{
    public static class Query
    {
        public static string BuildSelect(IEnumerable<string> fieldNames)
        {
            return $"{{{string.Join(",", fieldNames)}}}";
        }

        public static string Field(string fieldName, string path)
        {
            return $"{fieldName}:{path}";
        }

        public static string Projection(string fieldName, IEnumerable<string> nestedFieldNames, IEnumerable<string> customFieldNames = null)
        {
            return Projection(fieldName, fieldName, nestedFieldNames, customFieldNames);
        }

        public static string Projection(string fieldName, string pathFieldName, IEnumerable<string> nestedFieldNames, IEnumerable<string> customFieldNames = null)
        {
            // Nested names get the path prefix, while custom names are appended without one. For
            // example, Projection("owner", ["id","name"], ["cf"]) gives
            // "owner:{owner.id,owner.name,cf}", and an empty nested list with no custom names
            // gives "owner:{}".
            nestedFieldNames = nestedFieldNames.Select(nestedFieldName => Path(new[] { pathFieldName, nestedFieldName })).ToList();
            var customFields = customFieldNames != null ? nestedFieldNames.Concat(customFieldNames) : nestedFieldNames;
            return Field(fieldName, BuildSelect(customFields));
        }

        public static string Path(params string[] parts)
        {
            return string.Join(".", parts);
        }

        public static IEnumerable<string> AddFields(this IEnumerable<string> fieldNames, params string[] fields)
        {
            // Concat is lazy, so the fields are only joined when the result is enumerated.
            return fieldNames.Concat(fields);
        }
    }
}
