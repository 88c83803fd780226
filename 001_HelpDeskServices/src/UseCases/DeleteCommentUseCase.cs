/*
 * Deletes a comment for a logged-in user, subject to an ownership rule. Delete runs the login
 * assertion first, so guests are rejected even for unknown ids. It then loads the comment, passes
 * it through AssertOwner and hands it to the repository; a missing comment ends the call quietly.
 */
using System;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases.Asserts;
using HelpDesk.Services.UseCases.Exceptions;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class DeleteCommentUseCase
    {
        private readonly IUserData _userData;
        private readonly IRepository _repository;
        private readonly GetCommentsUseCase _getCommentsUseCase;
        private readonly AssertUserIsLoggedInAndExistsUseCase _assertUserIsLoggedInAndExistsUseCase;

        public DeleteCommentUseCase(IUserData userData, 
            IRepository repository,
            GetCommentsUseCase getCommentsUseCase,
            AssertUserIsLoggedInAndExistsUseCase assertUserIsLoggedInAndExistsUseCase)
        {
            _userData = userData;
            _repository = repository;
            _getCommentsUseCase = getCommentsUseCase;
            _assertUserIsLoggedInAndExistsUseCase = assertUserIsLoggedInAndExistsUseCase;
        }

        public async Task Delete(int commentId)
        {
            await _assertUserIsLoggedInAndExistsUseCase.Assert("Guest can't delete comments");
            Comment comment = await _getCommentsUseCase.GetById(commentId);
            // A null comment (unknown id) means nothing is checked and nothing is deleted.
            if (comment != null)
            {
                AssertOwner(comment);
                await _repository.Delete(comment);
            }
        }

        /// <summary>
        /// Throws ActionForbiddenException unless the comment is marked "DELETED" or its owner is
        /// the current user.
        /// </summary>
        private void AssertOwner(Comment comment)
        {
            // A comment whose Description is exactly "DELETED" may be removed by any logged-in
            // user. For example, a comment with owner 7 and text "hi" is refused for user 3 but
            // allowed for user 7.
            if(comment.Description != "DELETED" 
            && (comment.Owner?.Id != _userData.Id))
                throw new ActionForbiddenException("You have no access to comment with id {0}".Fmt(comment.Id));
        }
    }
}
