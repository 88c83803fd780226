/*
 * Fetches the custom field definitions for requests of one product and returns them sorted by
 * NumericPriority. It queries projects by product id with the isProduct flag set and uses the
 * first match. When filtering is enabled, that project's fields go through the settings filter use
 * case together with the project's process id. BuildSelect supplies the projection that narrows
 * the fields to those whose entity type is 'request' and also brings back the process id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class GetCustomFieldsDefinitionsUseCase
    {
        private readonly IRepository _repository;
        private readonly ApplyCustomFieldsFilterUseCase _applyCustomFieldsFilterUseCase;

        public GetCustomFieldsDefinitionsUseCase(
            IRepository repository,
            ApplyCustomFieldsFilterUseCase applyCustomFieldsFilterUseCase
        )
        {
            _repository = repository;
            _applyCustomFieldsFilterUseCase = applyCustomFieldsFilterUseCase;
        }

        #region CustomFields

        public async Task<IEnumerable<CustomField>> GetRequestCustomFieldsDefinitions(int productId,
            bool applySettingsFilter = true)
        {
            var queryParameters = new QueryParameters
            {
                Select = BuildSelect(),
                Where = $"id=={productId} and isProduct == true",
                Take = 1000
            };
            var projects = await _repository.GetAll<Project>(queryParameters);
            var project = projects.FirstOrDefault();
            // A missing product or null field list becomes an empty sequence, so sorting below
            // never sees null.
            var customFields = project?.CustomFields ?? Enumerable.Empty<CustomField>();
            // Filtering is skipped when no project was found, since it needs the project's process
            // id; sorting is ascending by NumericPriority.
            return (applySettingsFilter && project != null
                    ? _applyCustomFieldsFilterUseCase.ApplyCustomFieldsFilter(customFields, project.Process.Id.Value)
                    : customFields)
                .OrderBy(cf => cf.NumericPriority);
        }

        private string BuildSelect()
        {
            var select = new StringBuilder();

            select.Append("{id,name,");
            select.Append("customFields:process.customFields.Where(entityType.Name=='request')");
            select.Append(
                ".Select({id,name,required,numericPriority,type:fieldType,allowedValues:value,defaultValue:config.defaultValue,units:config.units}),");
            // The process id is projected so the filter call has a process to key on.
            select.Append("process:{id:process.id}}");

            return select.ToString();
        }

        #endregion
    }
}
