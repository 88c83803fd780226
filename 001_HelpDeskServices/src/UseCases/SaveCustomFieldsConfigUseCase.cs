/*
 * Stores per-process custom field lists in the help desk config, joining each list into one
 * comma-separated string under the CustomFieldsPerProcess property.
 */
using System.Collections.Generic;
using System.Linq;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;

namespace HelpDesk.Services.UseCases
{
	[UseCase]
	public class SaveCustomFieldsConfigUseCase
	{
		private readonly SaveHelpDeskConfigUseCase _saveConfigUseCase;

		public SaveCustomFieldsConfigUseCase(SaveHelpDeskConfigUseCase saveHelpDeskConfigUseCase)
		{
			_saveConfigUseCase = saveHelpDeskConfigUseCase;
		}
		
		public void Save(Dictionary<int, IEnumerable<string>> customFields)
		{

			// For example, {5: ["a", "b"]} becomes {5: "a,b"}, and an empty list becomes an empty
			// string.
			var customFieldsConfig = customFields.ToDictionary(key => key.Key, val => string.Join(",", val.Value));
			_saveConfigUseCase.UpdateFieldAndSave(nameof(InMemoryConfig.CustomFieldsPerProcess), customFieldsConfig);
		}
	}
}
