/*
 * Saves a new requester while requester notifications are turned off, then turns them back on.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class CreateRequesterUseCase
    {
        private readonly IRepository _repository;
        private DisableRequesterNotificationsUseCase _disableNotificationsUseCase;

        public CreateRequesterUseCase(IRepository repository,
                                      DisableRequesterNotificationsUseCase disableNotificationsUseCase)
        {
            _repository = repository;
            _disableNotificationsUseCase = disableNotificationsUseCase;
        }

        public async Task CreateRequester(Requester requester)
        {
            // Disabling happens before the try, so if it throws, no save is attempted and no
            // re-enable runs.
            await _disableNotificationsUseCase.DisableRequesterNotifications();
            try
            {
                await _repository.Save(requester);
            }
            finally
            {
                // Runs even when the save throws, so a failed save still restores notifications.
                await _disableNotificationsUseCase.EnableRequesterNotifications();
            }
        }
    }
}
