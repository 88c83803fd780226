/*
 * Admin-only HTTP endpoints for reading and saving help desk settings under api/v1/settings. Reads
 * come from use cases or the config repository and are mapped into view models. Writes map the
 * posted models back into domain objects and hand them to save use cases. GetAll pairs each
 * process's full custom field list with its filtered subset to flag which fields are available,
 * and SaveProjects turns those flags back into the list of field names to store.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using HelpDesk.Models;
using HelpDesk.Mvc;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;

namespace HelpDesk.Controllers
{
    [Route("api/v1/settings")]
    [NoCache]
    [HandleUseCaseExceptions]
    [Authorize("Admin-Available")]
    public class SystemSettingsController : Base.AuthorizedController
    {
        private readonly GetProjectsAndCustomFieldsUseCase _getProjectsAndCustomFieldsUseCase;
        private readonly ApplyCustomFieldsFilterUseCase _applyCustomFieldsFilterUseCase;
        private readonly SaveCustomFieldsConfigUseCase _saveCustomFieldsConfigUseCase;
        private readonly SaveProjectUseCase _saveProjectUseCase;
        private readonly IConfigRepository _helpConfigRepository;
        private readonly SaveHelpDeskConfigUseCase _saveHelpDeskConfigUseCase;
        private readonly IHostingEnvironment _env;

        public SystemSettingsController(
            IHelpDeskAppConfig appConfig,
            GetProjectsAndCustomFieldsUseCase getProjectsAndCustomFieldsUseCase,
            SaveProjectUseCase saveProjectUseCase,
            ApplyCustomFieldsFilterUseCase applyCustomFieldsFilterUseCase,
            SaveCustomFieldsConfigUseCase saveCustomFieldsConfigUseCase, 
            IConfigRepository helpConfigRepository,
            SaveHelpDeskConfigUseCase saveHelpDeskConfigUseCase,
            IHostingEnvironment env) 
            : base(appConfig)
        {
            _getProjectsAndCustomFieldsUseCase = getProjectsAndCustomFieldsUseCase;
            _saveProjectUseCase = saveProjectUseCase;
            _applyCustomFieldsFilterUseCase = applyCustomFieldsFilterUseCase;
            _saveCustomFieldsConfigUseCase = saveCustomFieldsConfigUseCase;
            _helpConfigRepository = helpConfigRepository;
            _saveHelpDeskConfigUseCase = saveHelpDeskConfigUseCase;
            _env = env;
        }

        [HttpGet]
        public async Task<IActionResult> GetAll()
        {
            var projects = await _getProjectsAndCustomFieldsUseCase.Get();
            // Builds the filtered field list once per process, keyed by process id, so the
            // projection below can look each field up by name; ToDictionary throws if two
            // processes share an id.
            var availableFields = projects.ToDictionary(f => f.Id, f => ApplyCustomFieldsFilter(f));
            // A field is marked available when its process's filtered list holds a field with the
            // same name: fields A, B and C filtered to A and C give A and C available and B not. A
            // null process Id or NumericPriority makes .Value throw.
            return new ObjectResult(projects.Select(t => new ProcessSettingsModel()
            {
                Id = t.Id.Value,
                Name = t.Name,
                Projects = t.Projects,
                CustomFields = t.CustomFields.Select(c => new CustomFieldSettingsModel
                {
                    Name = c.Name,
                    NumericPriority = c.NumericPriority.Value,
                    IsAvailable = availableFields[t.Id].Any(f => f.Name == c.Name)
                })
            }));
        }

        [HttpGet("general")]
        public IActionResult GetGeneralSettings()
        {
            var config = _helpConfigRepository.Get();
            return new ObjectResult(new GeneralSettingsModel()
            {
                IsGlobal = config.IsGlobal,
                IsGuestAllowed = config.IsGuestAllowed,
                IsRegistrationAllowed = config.IsRegistrationAllowed,
                WebmasterLocation = config.WebmasterLocation,
                PortalName = config.PortalName,
                LogoFileName = config.LogoFileName,
                Theme = config.Theme
            });
        }

        [HttpPost("general")]
        public IActionResult SaveGeneralSettings([FromBody]GeneralSettingsModel model)
        {
            // A new config is built entirely from the request body, so each general setting takes
            // the posted value.
            var config = new InMemoryConfig()
            {
                IsGlobal = model.IsGlobal,
                IsGuestAllowed = model.IsGuestAllowed,
                IsRegistrationAllowed = model.IsRegistrationAllowed,
                WebmasterLocation = model.WebmasterLocation,
                PortalName = model.PortalName,
                LogoFileName = model.LogoFileName,
                Theme = model.Theme
            };

            _saveHelpDeskConfigUseCase.Save(config);
            // The response echoes the config that was passed to the save use case; it is not read
            // back from the repository.
            return new ObjectResult(config);
        }

        [HttpPost("process")]
        public async Task<IActionResult> SaveProjects([FromBody]IEnumerable<ProcessSettingsModel> processSettings)
        {
            // Flattens the projects of every submitted process into ProjectSettings and awaits
            // that save before custom fields are handled; a null Id or IsProduct makes .Value
            // throw.
            await _saveProjectUseCase.SaveAll(processSettings.SelectMany(s => s.Projects.Select(p =>
                new ProjectSettings
                {
                    Id = p.Id.Value,
                    IsProduct = p.IsProduct.Value
                })));
            
            // Custom field config is saved only when some process carries fields. When it is
            // saved, each process id maps to the names flagged IsAvailable: process 5 with A
            // available and B not stores 5 → [A].
            if (processSettings.SelectMany(t => t.CustomFields).Any())
                _saveCustomFieldsConfigUseCase.Save(processSettings.ToDictionary(p => p.Id, t => t.CustomFields.Where(s => s.IsAvailable).Select(s => s.Name)));

            return NoContent();
        }

        /// <summary>
        /// Passes the process's fields and its id to the filter use case; GetAll calls this once
        /// per process.
        /// </summary>
        private IEnumerable<CustomField> ApplyCustomFieldsFilter(Process process)
        {
            return _applyCustomFieldsFilterUseCase.ApplyCustomFieldsFilter(process.CustomFields, process.Id.Value);
        }
    }
}
