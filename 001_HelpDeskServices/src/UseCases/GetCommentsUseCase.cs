/*
 * Loads help desk comments through the repository with a fixed field projection and rewrites
 * attachment URLs in each comment before returning them. GetByRequest first asks the access use
 * case whether the current request may be read and returns an empty array when it may not.
 * Otherwise it builds a filter on the request id. GetById filters on the comment id. Both go
 * through GetAll, which caps the result at 1000 comments and passes each one to the URL
 * replacement use case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class GetCommentsUseCase
    {
        #region Constructor

        private readonly IRepository _repository;
        private readonly HasAccessToRequestUseCase _hasAccessToRequestUseCase;
        private readonly ApplyAttachmentsUrlReplaceUseCase _applyAttachmentsUrlReplaceUseCase;

        public GetCommentsUseCase(IRepository repository, HasAccessToRequestUseCase hasAccessToRequestUseCase, ApplyAttachmentsUrlReplaceUseCase applyAttachmentsUrlReplaceUseCase)
        {
            _repository = repository;
            _hasAccessToRequestUseCase = hasAccessToRequestUseCase;
            _applyAttachmentsUrlReplaceUseCase = applyAttachmentsUrlReplaceUseCase;
        }

        #endregion

        /// <summary>
        /// Projection used by every query here; general.id is the field GetByRequest filters on to
        /// select a request's comments.
        /// </summary>
        private const string SelectQuery = @"{
            id,
            parentId,
            createDate,
            description,
            general: {
                general.id
            },
            owner: {
                owner.id,
                owner.firstName,
                owner.lastName,
                owner.fullName,
                owner.kind,
                owner.email
            }
        }";

        public async Task<IList<Comment>> GetByRequest(int requestId)
        {
            var hasAccessToRequest = await _hasAccessToRequestUseCase.Apply(requestId);
            // Denied access yields an empty array rather than null, so callers can always
            // enumerate the result.
            if (!hasAccessToRequest)
                return new Comment[] {};
            
            return await GetAll("general.id = {0}".Fmt(requestId));
        }

        public virtual async Task<Comment> GetById(int commentId)
        {
            var comments = await GetAll("id = {0}".Fmt(commentId));
            // Yields null when no comment has that id.
            return comments.FirstOrDefault();
        }

        private async Task<IList<Comment>> GetAll(string where)
        {
            // Take caps the result at 1000 rows, so comments beyond that are not returned.
            var comments = await _repository.GetAll<Comment>(new QueryParameters()
            {
                Select = SelectQuery,
                Where = where,
                Take = 1000
            });

            // URL replacement runs on every loaded comment before return, so no caller sees the
            // stored attachment links.
            comments.ForEach(ApplyAttachmentsUrls);
            return comments;
        }

        private void ApplyAttachmentsUrls(Comment comment)
        {
            _applyAttachmentsUrlReplaceUseCase.ApplyServiceDeskUrls(comment);
        }
    }
}
