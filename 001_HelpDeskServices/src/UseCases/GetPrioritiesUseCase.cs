/*
 * Loads the priorities defined for the request entity type, selecting id, name, importance and the
 * default flag, capped at 1000 rows. The filter is a fixed where string, so no caller input
 * reaches the query. No order is requested.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class GetPrioritiesUseCase
    {
        private readonly IRepository _repository;

        public GetPrioritiesUseCase(IRepository repository)
        {
            _repository = repository;
        }

        public async Task<IList<Priority>> GetRequestPriorities()
        {
            var query = new QueryParameters
            {
                Select = "{id,name,importance,isDefault}",
                Where = "entityType.name='request'",
                Take = 1000
            };
            return await _repository.GetAll<Priority>(query);
        }
    }
}
