/*
 * Saves the current user's own profile settings. Save first rewrites the incoming object so that
 * it can only target the logged-in user and change permitted fields. It then branches on role:
 * requesters are saved as a Requester with requester notifications switched off around the save,
 * and all other roles are saved as a User with IsAdministrator cleared.
 */
using System;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases {
	[UseCase]
	public class UpdateProfileSettingsUseCase {
		private readonly IRepository _repository;
		private readonly IUserData _userData;
		private readonly DisableRequesterNotificationsUseCase _disableNotificationsUseCase;

		public UpdateProfileSettingsUseCase(IRepository repository, IUserData userData, DisableRequesterNotificationsUseCase disableNotificationsUseCase) {
			_repository = repository;
			_userData = userData;
			_disableNotificationsUseCase = disableNotificationsUseCase;
		}

		public async Task<UserBase> Save(UserBase user) {
			FillAllowedFields(user);
			UserBase result = null;
			// The role comes from the current user data, not from the incoming object.
			if (_userData.Role == UserEntityKind.Requester) {
				result = await UpdateRequesterProfile(user);
			} else {
				result = await UpdateUserProfile(user);
			}
			return result;
		}

		private void FillAllowedFields(UserBase user) {
			// Any id the caller sent is replaced with the current user's id, and Login and
			// FullName are always nulled.
			user.Id = _userData.Id;
			user.Login = user.FullName = null;
			// A blank or whitespace-only password becomes null.
			if (string.IsNullOrWhiteSpace(user.Password)) {
				user.Password = null;
			}
			// Only administrators keep the Email they send.
			if (!_userData.IsAdministrator) {
				user.Email = null;
			}
		}

		private async Task<User> UpdateUserProfile(UserBase user) {
			// IsAdministrator is set to null on the copy, so a profile save never carries a value
			// for that flag.
			User cleaned = new User(user) {
				IsAdministrator = null
			};
			return await _repository.Save(cleaned);
		}

		private async Task<Requester> UpdateRequesterProfile(UserBase user) {
			Requester cleaned = new Requester(user);
			// Requester notifications are turned off around the save and turned on again after
			// it, whether it succeeds or throws.
			await _disableNotificationsUseCase.DisableRequesterNotifications();
			Requester saved;
			try {
				saved = await _repository.Save(cleaned);
			} finally {
				await _disableNotificationsUseCase.EnableRequesterNotifications();
			}
			return saved;
		}
	}
}
