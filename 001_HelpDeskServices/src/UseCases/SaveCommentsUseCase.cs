/*
 * Saves a comment on a request for the logged-in user. The incoming comment must name a request;
 * it is cut down to its allowed fields and given the current user as owner. The request must
 * exist, and any parent id must be in the set of that request's comments. Attachment URLs are
 * rewritten by one call before the repository save and by another on the saved result, whose owner
 * kind is then set from the user's role.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases.Asserts;

namespace HelpDesk.Services.UseCases
{
	[UseCase]
	public class SaveCommentsUseCase
	{
		private readonly IUserData _userData;
		private readonly IRepository _repository;
		private readonly GetRequestsUseCase _getRequestsUseCase;
		private readonly GetCommentsUseCase _getCommentsUseCase;
		private readonly AssertUserIsLoggedInAndExistsUseCase _assertUserIsLoggedInAndExistsUseCase;
		private readonly ApplyAttachmentsUrlReplaceUseCase _applyAttachmentsUrlReplaceUseCase;


		public SaveCommentsUseCase(IRepository repository, GetRequestsUseCase getRequestsUseCase,
			GetCommentsUseCase getCommentsUseCase, AssertUserIsLoggedInAndExistsUseCase assertUserIsLoggedInAndExistsUseCase,
			IUserData userData, ApplyAttachmentsUrlReplaceUseCase applyAttachmentsUrlReplaceUseCase)
		{
			_repository = repository;
			_getRequestsUseCase = getRequestsUseCase;
			_getCommentsUseCase = getCommentsUseCase;
			_assertUserIsLoggedInAndExistsUseCase = assertUserIsLoggedInAndExistsUseCase;
			_userData = userData;
			_applyAttachmentsUrlReplaceUseCase = applyAttachmentsUrlReplaceUseCase;
		}

		public async Task<Comment> Save(Comment comment)
		{
			await _assertUserIsLoggedInAndExistsUseCase.Assert("Guests can not add comments");
			Should.Be.NotNull(comment.General, "General field should be provided");

			var owner = new Requester {Id = _userData.Id};
			// Only Description, the request id and ParentId are kept, so an owner or any other
			// field sent by the caller is dropped. This step must come after the General check,
			// because the copy reads General.Id.
			comment = PullAllowedFields(comment);
			comment.Owner = owner;

			var request = await _getRequestsUseCase.GetById(comment.General.Id.Value);
			Should.Be.NotNull(request, "Request doesn't exist");

			if (comment.ParentId != null)
			{
				IdHolder parentId = new Comment {Id = comment.ParentId};
				// Parent validation loads every comment of the same request and checks the parent
				// id against that set.
				var parent = await _getCommentsUseCase.GetByRequest(comment.General.Id.Value);
				Should.Be.InSet(parentId, parent);
			}

			_applyAttachmentsUrlReplaceUseCase.ApplyJalvarelUrls(comment);

			var saved = await _repository.Save(comment);
			// Kind is set on the returned object after the save, from the current user's role.
			saved.Owner.Kind = _userData.Role;
			_applyAttachmentsUrlReplaceUseCase.ApplyServiceDeskUrls(saved);

			return saved;
		}

		private static Comment PullAllowedFields(Comment comment)
		{
			return new Comment
			{
				Description = comment.Description,
				General = new General {Id = comment.General.Id},
				ParentId = comment.ParentId
			};
		}
	}
}
