/*
 * Loads every request type, or the first 1000 ordered by id, reading only each type's id, name and
 * icon in one repository call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Implementation;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
	[UseCase]
	public class GetRequestTypesUseCase
	{
		private readonly IRepository _repository;

		public GetRequestTypesUseCase(IRepository repository)
		{
			_repository = repository;
		}

		public async Task<IList<RequestType>> Get()
		{
			var qp = new QueryParameters()
			{
				OrderBy = "id",
				Select = "{id,name,icon}",
				Take = 1000
			};

			return await _repository.GetAll<RequestType>(qp);
		}
	}
}
