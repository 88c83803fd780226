/*
 * Updates project settings in one repository batch call, wrapping each project in an
 * UpdateResource command with its own new correlation id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Implementation;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
	[UseCase]
	public class SaveProjectUseCase
	{
		private readonly IRepository _repository;

		public SaveProjectUseCase(IRepository repository)
		{
			_repository = repository;
		}

		public async Task SaveAll(IEnumerable<ProjectSettings> projects)
		{
			// An empty list skips the repository call entirely.
			if (projects.Any())
			{
				// Select is deferred, so the commands and their Guids are created only when
				// BatchSave enumerates them.
				var commands = projects.Select(t => new ResourceCommandItem
				{
					Name = "UpdateResource",
					CorrelationId = System.Guid.NewGuid(),
					Resource = t
				});

				await _repository.BatchSave(commands);
			}
		}
	}
}
