/*
 * Turns the configured list of names into a filter over a process's custom fields and returns a
 * materialized list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
    /// <summary>
    /// Keeps the custom fields the settings name for a process: its own entry in
    /// CustomFieldsPerProcess, else the CustomFields setting; with neither, no field.
    /// </summary>
    [UseCase]
    public class ApplyCustomFieldsFilterUseCase
    {
        private readonly IHelpDeskAppConfig _appConfig;

        public ApplyCustomFieldsFilterUseCase(IHelpDeskAppConfig appConfig)
        {
            _appConfig = appConfig;
        }

        public IEnumerable<CustomField> ApplyCustomFieldsFilter(IEnumerable<CustomField> fields, int processId)
        {
            string names = null;
            // An entry present for the process wins even when it is empty or null, and a null
            // entry yields no fields; only a missing entry or a missing dictionary falls back to
            // CustomFields.
            if (_appConfig.CustomFieldsPerProcess == null || !_appConfig.CustomFieldsPerProcess.TryGetValue(processId, out names))
            {
                names = _appConfig.CustomFields;
            }
            if (names == null || fields == null)
            {
                return Enumerable.Empty<CustomField>();
            }

            // Pieces are split on the separator, empty pieces are dropped and each remaining piece
            // is trimmed; for example, " Severity ", "Area" become Severity and Area.
            var allowedNames = names.Split(new[] { Constants.CustomFieldNamesSeparator }, StringSplitOptions.RemoveEmptyEntries)
                .Select(name => name.Trim())
                .ToList();
            // Matching ignores case, so a configured name severity keeps a field named Severity;
            // fields keep their incoming order.
            return fields.Where(field => allowedNames.Contains(field.Name, StringComparer.OrdinalIgnoreCase)).ToList();
        }
    }
}
