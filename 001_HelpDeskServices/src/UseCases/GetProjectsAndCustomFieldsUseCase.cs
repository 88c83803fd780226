/*
 * Fetches up to 1000 processes that have at least one practice named 'help desk', returned as
 * Dto.Process records.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
	public class GetProjectsAndCustomFieldsUseCase
	{
		private readonly IRepository _repository;

		/// <summary>
		/// Shapes each process: its custom fields for the 'request' entity type, ordered by
		/// numericPriority, and only its active projects, each with id, name, isProduct and its
		/// company's id and name.
		/// </summary>
		const string Selector = "{id,name,customFields:customFields.Where(entityType.Name=='request').OrderBy(it.numericPriority).Select({id,name,numericPriority}),projects:projects.Where(isActive==true).Select({id,name,isProduct,company:{company.id,company.name}})}";

		public GetProjectsAndCustomFieldsUseCase(IRepository repository)
		{
			_repository = repository;
		}

		public async Task<IList<Dto.Process>> Get()
		{
			var queryParameters = new QueryParameters
			{
				Select = Selector,
				Where = "practices.count(name = 'help desk') > 0",
				Take = 1000
			};
			return await _repository.GetAll<Dto.Process>(queryParameters);
		}
	}
}
