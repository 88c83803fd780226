/*
 * Updates the description of an existing comment for the current user. It loads the stored comment
 * by id, requires a logged-in user who owns that comment, rewrites attachment URLs in the incoming
 * comment, saves only Id and Description, and rewrites URLs back on the saved result.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases.Asserts;
using HelpDesk.Services.UseCases.Exceptions;

namespace HelpDesk.Services.UseCases {
	[UseCase]
	public class UpdateCommentUseCase {
		private readonly IUserData _userData;
		private readonly IRepository _repository;
		private readonly GetCommentsUseCase _getCommentsUseCase;
		private readonly AssertUserIsLoggedInAndExistsUseCase _assertUserIsLoggedInAndExistsUseCase;
		private readonly ApplyAttachmentsUrlReplaceUseCase _applyAttachmentsUrlReplaceUseCase;
		public UpdateCommentUseCase(IUserData userData, IRepository repository, GetCommentsUseCase getCommentsUseCase, AssertUserIsLoggedInAndExistsUseCase assertUserIsLoggedInAndExistsUseCase, ApplyAttachmentsUrlReplaceUseCase applyAttachmentsUrlReplaceUseCase) {
			_userData = userData;
			_repository = repository;
			_getCommentsUseCase = getCommentsUseCase;
			_assertUserIsLoggedInAndExistsUseCase = assertUserIsLoggedInAndExistsUseCase;
			_applyAttachmentsUrlReplaceUseCase = applyAttachmentsUrlReplaceUseCase;
		}

		/// <summary>
		/// The stored comment is fetched first, so ownership is checked against the saved owner and
		/// not against anything the caller put in the incoming object.
		/// </summary>
		public async Task<Comment> Update(Comment comment) {
			Should.Be.NotNull(comment, nameof(comment));
			// Id is nullable, and GetById below reads comment.Id.Value, so this check has to run
			// first.
			Should.Be.NotNull(comment.Id, "comment.id");
			Comment originalComment = await _getCommentsUseCase.GetById(comment.Id.Value);
			await _assertUserIsLoggedInAndExistsUseCase.Assert($"Guests can not delete comments");
			AssertOwner(originalComment);
			// The incoming comment goes through ApplyJalvarelUrls before the save, and the saved
			// result goes through ApplyServiceDeskUrls, so the returned comment's URLs are in the
			// other form from what was stored.
			_applyAttachmentsUrlReplaceUseCase.ApplyJalvarelUrls(comment);
			Comment result = await _repository.Save(PullAllowedFields(comment));
			_applyAttachmentsUrlReplaceUseCase.ApplyServiceDeskUrls(result);
			return result;
		}

		/// <summary>
		/// Only Id and Description are copied into a new Comment, so every other field the caller
		/// set, such as Owner, is dropped before saving.
		/// </summary>
		private static Comment PullAllowedFields(Comment comment) {
			return new Comment {
				Id = comment.Id,
				Description = comment.Description
			};
		}

		private void AssertOwner(Comment originalComment) {
			// Compares the stored owner's id with the current user's id and throws
			// ActionForbiddenException on a mismatch.
			if (originalComment.Owner.Id != _userData.Id) {
				throw new ActionForbiddenException("You have no access to comment with id {0}".Fmt(originalComment.Id));
			}
		}
	}
}
