/*
 * Nested error payload. Its details hold a list of items, and each item has a type, a field path
 * naming a column, and a message value. The chain mirrors the shape of the serialized error, so
 * renaming or flattening any level changes the JSON it maps to.
 */
using System.Collections.Generic;

namespace HelpDesk.Services.UseCases.ErrorHandling.Dtos.Presentational

{
    public class PresentationalError : BaseServerError
    {
        public PresentationalErrorDetails Details { get; set; }
    }

    public class PresentationalErrorDetails
    {
        public IList<PresentationalErrorItem> Items { get; set; }
    }

    public class PresentationalErrorItem
    {
        public string Type { get; set; }
        public PresentationalFieldPath FieldPath { get; set; }
        public PresentationalMessage Message { get; set; }
    }

    public class PresentationalFieldPath
    {
        public string Column { get; set; }
    }

    public class PresentationalMessage
    {
        public string Value { get; set; }
    }
}
