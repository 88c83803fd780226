/*
 * Exposes comment operations under api/v1: listing and adding comments for a request, and deleting
 * or updating one comment by id. Each action turns route and body values into a
 * Services.Dto.Comment or an id, passes it to one injected use case, and returns what that use
 * case produces.
 */
using System.Threading.Tasks;
using HelpDesk.Models;
using HelpDesk.Mvc;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace HelpDesk.Controllers
{
    [Route("api/v1")]
    [HandleUseCaseExceptions]
    public class CommentController : Base.AuthorizedController
    {
        readonly DeleteCommentUseCase       _deleteCommentUseCase;
        readonly UpdateCommentUseCase      _updateCommentUseCase;
        readonly GetCommentsUseCase         _getCommentsUseCase;
        readonly SaveCommentsUseCase        _saveCommentsUseCase;

        #region Constructor
        public CommentController(IHelpDeskAppConfig appConfig,
                                DeleteCommentUseCase deleteCommentUseCase,
                                UpdateCommentUseCase updateCommentUseCase,
                                GetCommentsUseCase getCommentsUseCase,
                                SaveCommentsUseCase saveCommentsUseCase)
            : base(appConfig)
        {
            _deleteCommentUseCase = deleteCommentUseCase;
            _updateCommentUseCase = updateCommentUseCase;
            _getCommentsUseCase = getCommentsUseCase;
            _saveCommentsUseCase = saveCommentsUseCase;
        }
        #endregion

        /// <summary>
        /// The int constraint means a non-numeric requestId does not match this route at all.
        /// </summary>
        [HttpGet("request/{requestId:int}/comments")]
        public async Task<IActionResult> GetComments(int requestId)
        {
            var comments = await _getCommentsUseCase.GetByRequest(requestId);

            return new ObjectResult(comments);
        }

        /// <summary>
        /// Of the four actions, only adding a comment names the Guest-Disabled authorization
        /// policy.
        /// </summary>
        [HttpPost("request/{requestId:int}/comments"), Authorize("Guest-Disabled")]
        public async Task<IActionResult> SaveComments(int requestId, [FromBody] AddComment comment)
        {
            // The request is referenced only by the Id set inside General, and ParentId is copied
            // from the body unchanged.
            var result = await _saveCommentsUseCase.Save(new Services.Dto.Comment
            {
                Description = comment.Description,
                General = new Services.Dto.Request {Id = requestId},
                ParentId = comment.ParentId
            });

            return new ObjectResult(result);
        }

        [HttpDelete("comment/{id:int}")]
        public async Task Delete(int id)
        {
            await _deleteCommentUseCase.Delete(id);
        }

        [HttpPut("comment/{id:int}")]
        public async Task<Services.Dto.Comment> Update(int id, [FromBody] UpdateComment viewModel)
        {
            // Only Id and Description are set. The id always comes from the route, and the DTO the
            // use case returns is serialized as the response.
            return await _updateCommentUseCase.Update(new Services.Dto.Comment
            {
                Id = id,
                Description = viewModel.Description
            });
        }
    }
}
