/*
 * Loads up to 1000 Project records, each limited to id, name and process, from the repository. The
 * where clause comes from the injected ApplyProductsPermissionsUseCase, and it is requested again
 * on every call to Get.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class GetProductsUseCase
    {
        private readonly IRepository _repository;
        private readonly ApplyProductsPermissionsUseCase _permissions;

        public GetProductsUseCase(IRepository repository, ApplyProductsPermissionsUseCase permissions)
        {
            _repository = repository;
            _permissions = permissions;
        }

        public async Task<IList<Project>> Get()
        {
            var parameters = new QueryParameters()
            {
                Select = "{id,name,process}",
                Where = _permissions.GetProductPermissions(),
                Take = 1000                
            };

            return await _repository.GetAll<Project>(parameters);
        }
    }
}
