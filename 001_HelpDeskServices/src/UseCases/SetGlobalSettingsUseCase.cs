/*
 * Saves the given global settings through the repository and returns the object that the save
 * produces, with no checks or changes of its own.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class SetGlobalSettingsUseCase
    {
        private readonly IRepository _repository;

        public SetGlobalSettingsUseCase(IRepository repository)
        {
            _repository = repository;
        }

        public async Task<GlobalSettings> Set(GlobalSettings value)
        {
            return await _repository.Save(value);
        }
    }
}
