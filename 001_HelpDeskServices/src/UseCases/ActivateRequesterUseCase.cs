/*
 * Joins three collaborators. RequesterActivationHelper checks the link, GetRequestersUseCase finds
 * the requester the token names, and DisableRequesterNotificationsUseCase mutes notifications
 * while IRepository saves. The steps must run in this order: a requester is saved only after the
 * link and the id have both been checked.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Implementation;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases.Exceptions;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class ActivateRequesterUseCase
    {
        private readonly IRepository _repository;
        private readonly GetRequestersUseCase _getRequestersUseCase;
        private readonly DisableRequesterNotificationsUseCase _disableNotificationsUseCase;

        public ActivateRequesterUseCase(IRepository repository, GetRequestersUseCase getRequestersUseCase,
            DisableRequesterNotificationsUseCase disableNotificationsUseCase)
        {
            _repository = repository;
            _getRequestersUseCase = getRequestersUseCase;
            _disableNotificationsUseCase = disableNotificationsUseCase;
        }

        /// <summary>
        /// The link must be valid and name the requester with this id; then the names and
        /// password are saved with requester notifications off, as on sign-up.
        /// </summary>
        public async Task<Requester> Activate(Requester requester, string token, string date, string valid)
        {
            var helper = new RequesterActivationHelper();
            if (!helper.ValidateParameters(token, date, valid))
            {
                throw new ActionForbiddenException("The activation link is not valid or has expired");
            }

            // The token, not the posted data, decides which requester is activated; the id
            // comparison below rejects a requester whose id differs from the one the token leads
            // to.
            var existing = await _getRequestersUseCase.GetByEmail(helper.GetRequesterEmail(token));
            if (existing == null || existing.Id != requester.Id)
            {
                throw new ActionForbiddenException("The activation link is not valid for this requester");
            }

            // A new object with only the id, names and password, so that Email, Login, Kind or
            // other values sent by the caller are not written.
            var cleaned = new Requester
            {
                Id = existing.Id,
                FirstName = requester.FirstName,
                LastName = requester.LastName,
                Password = requester.Password
            };
            // Notifications are muted before the save and turned back on in finally, so a save
            // that throws still restores them before the exception propagates.
            await _disableNotificationsUseCase.DisableRequesterNotifications();
            Requester saved;
            try
            {
                saved = await _repository.Save(cleaned);
            }
            finally
            {
                await _disableNotificationsUseCase.EnableRequesterNotifications();
            }

            // If the saved reply has no Email, the one found through the token is filled in for
            // the caller.
            saved.Email = saved.Email ?? existing.Email;
            return saved;
        }
    }
}
