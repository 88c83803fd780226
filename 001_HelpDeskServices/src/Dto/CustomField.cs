/*
 * A custom field with its name, Type, value, required flag, priority and units. Value,
 * AllowedValues and DefaultValue are plain object, so whatever JSON shape arrives deserializes
 * into them. CustomValues wraps a list of these fields, as Request.CustomValues does.
 */
using System.Collections.Generic;

namespace HelpDesk.Services.Dto
{
    public class CustomField : IdHolder
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public object Value { get; set; }
        public bool? Required { get; set; }
        public decimal? NumericPriority { get; set; }
        public object AllowedValues { get; set; }
        public object DefaultValue { get; set; }
        public string Units { get; set; }
    }

    public class CustomValues
    {
        public IList<CustomField> CustomFields { get; set; }
    }
}
