/*
 * Turns requester notifications off in the global settings and can later turn them back on. The
 * instance keeps the values it read, so EnableRequesterNotifications works only after
 * DisableRequesterNotifications has run on the same instance.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class DisableRequesterNotificationsUseCase
    {
        private readonly GetGlobalSettingsUseCase _getGlobalSettingsUseCase;
        private readonly SetGlobalSettingsUseCase _setGlobalSettingsUseCase;

        /// <summary>
        /// These hold the settings as read by the last DisableRequesterNotifications call and stay
        /// null until it runs.
        /// </summary>
        private int? _id;
        private bool? _notifyRequester;
        private bool? _notifyAutoCreatedRequester;

        public DisableRequesterNotificationsUseCase(GetGlobalSettingsUseCase getGlobalSettingsUseCase,
            SetGlobalSettingsUseCase setGlobalSettingsUseCase)
        {
            _getGlobalSettingsUseCase = getGlobalSettingsUseCase;
            _setGlobalSettingsUseCase = setGlobalSettingsUseCase;
        }
        
        public async Task DisableRequesterNotifications()
        {
            var settings = await _getGlobalSettingsUseCase.Get();
            _id = settings.Id;
            _notifyRequester = settings.NotifyRequester;
            _notifyAutoCreatedRequester = settings.NotifyAutoCreatedRequester;
            // Settings are written only if at least one flag is on, and then both are forced to
            // false.
            if (_notifyRequester == true || _notifyAutoCreatedRequester == true)
            {
                await _setGlobalSettingsUseCase.Set(new GlobalSettings { Id = _id.Value, NotifyRequester = false, NotifyAutoCreatedRequester = false });
            }
        }

        public async Task EnableRequesterNotifications()
        {
            // Both fields still null means Disable never ran, so there is nothing to restore.
            if (_notifyRequester == null && _notifyAutoCreatedRequester == null) throw new System.Exception("Notification were not disabled");
            // If neither flag was on, Disable changed nothing, so nothing is written back.
            if(_notifyRequester == true || _notifyAutoCreatedRequester == true)
            {
                // Restores the saved pair. For example, saved true/false is written back as
                // true/false after Disable had set false/false.
                await _setGlobalSettingsUseCase.Set(new GlobalSettings { Id = _id.Value, NotifyRequester = _notifyRequester.Value, NotifyAutoCreatedRequester = _notifyAutoCreatedRequester.Value });
            }
        }
    }
}
