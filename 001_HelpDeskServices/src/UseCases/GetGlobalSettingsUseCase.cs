/*
 * Reads the global settings record from the repository, selecting only its id, app host and path,
 * and the two requester-notification flags. Single throws unless exactly one record comes back, so
 * callers get either that record or an exception.
 */
using System.Linq;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Implementation;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class GetGlobalSettingsUseCase
    {
        private readonly IRepository _repository;

        public GetGlobalSettingsUseCase(IRepository repository)
        {
            _repository = repository;
        }

        public async Task<GlobalSettings> Get()
        {
            var settings = await _repository.GetAll<GlobalSettings>(new QueryParameters { Select = Query.BuildSelect(new[] { "Id", "AppHostAndPath", "NotifyRequester", "NotifyAutoCreatedRequester" }) });
            return settings.Single();
        }
    }
}
