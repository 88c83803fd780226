/*
 * An ASP.NET Core API controller exposes help-desk requests under api/v1/request: listing with
 * filtering, ordering and paging, fetching one by id, checking access, saving, and voting or
 * unvoting. Each action hands its work to one injected use-case object and only turns the outcome
 * into an HTTP response. The constructor passes the app config to the authorized base controller
 * and keeps the five use cases. The class-level attributes apply to every action. The save and
 * vote actions also require the "Guest-Disabled" policy.
 */
using System;
using System.Threading.Tasks;
using HelpDesk.Models;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using HelpDesk.Mvc;

namespace HelpDesk.Controllers
{
    [Route("api/v1/request")]
    [NoCache]
    [HandleUseCaseExceptions]
    public class RequestController : Base.AuthorizedController
    {
        #region Fields and Constructors

        private readonly GetRequestsUseCase _getRequestsUseCase;
        private readonly SaveRequestsUseCase _saveRequestsUseCase;
        private readonly VoteRequestUseCase _voteRequestUseCase;
        private readonly UnvoteRequestUseCase _unvoteRequestUseCase;
        private readonly HasAccessToRequestUseCase _hasAccessToRequestUseCase;

        public RequestController(IHelpDeskAppConfig appConfig, GetRequestsUseCase getRequestsUseCase,
            SaveRequestsUseCase saveRequestsUseCase, VoteRequestUseCase voteRequestUseCase,
            UnvoteRequestUseCase unvoteRequestUseCase, HasAccessToRequestUseCase hasAccessToRequestUseCase) : base(appConfig)
        {
            _getRequestsUseCase = getRequestsUseCase;
            _saveRequestsUseCase = saveRequestsUseCase;
            _voteRequestUseCase = voteRequestUseCase;
            _unvoteRequestUseCase = unvoteRequestUseCase;
            _hasAccessToRequestUseCase = hasAccessToRequestUseCase;
        }

        #endregion

        [HttpGet]
        public async Task<IActionResult> GetAll(QueryParameters parameters)
        {
            // The query values go to the use case unchanged, and the result is returned as is;
            // unlike Get(id), there is no null check here.
            var requests = await _getRequestsUseCase.Get(parameters.Where, parameters.OrderBy, parameters.Skip, parameters.Take);
            return new ObjectResult(requests);
        }

        /// <summary>
        /// The :int constraint means a non-numeric segment does not match this action. The route
        /// name lets other code build links to it.
        /// </summary>
        [HttpGet("{id:int}", Name = "GetByIdRoute")]
        public async Task<IActionResult> Get(int id)
        {
            var request = await _getRequestsUseCase.GetById(id);
            // A null from the use case becomes a 404.
            if (request == null) return NotFound();

            return new ObjectResult(request);
        }

        [HttpGet("{requestId:int}/hasAccess")]
        public async Task<IActionResult> HasAccessToRequest(int requestId)
        {
            var result = await _hasAccessToRequestUseCase.Apply(requestId);
            // The use-case result is wrapped in an object with a single Result property.
            return Json(new {Result = result});
        }

        [HttpPost]
        [Authorize("Guest-Disabled")]
        public async Task<IActionResult> Save([FromBody] SaveRequestModel requestModel)
        {
            // Related entities are sent as stubs that carry only an Id. Note that ProductId
            // becomes the Project's Id.
            var saveResult = await _saveRequestsUseCase.Save(new Services.Dto.SaveRequest
            {
                Id = requestModel.Id,
                Name = requestModel.Name,
                Description = requestModel.Description,
                Project = new Services.Dto.Project { Id = requestModel.ProductId },
                Priority = new Services.Dto.Priority { Id = requestModel.PriorityId},
                RequestType = new Services.Dto.RequestType { Id = requestModel.RequestTypeId},
                IsPrivate = requestModel.IsPrivate,
                CustomFields = requestModel.CustomFields
            });
            // Only the saved request's Id goes back to the caller.
            return new ObjectResult(new {saveResult.Id});
        }

        [HttpPost("{requestId:int}/vote")]
        [Authorize("Guest-Disabled")]
        public async Task<IActionResult> Upvote(int requestId)
        {
            await _voteRequestUseCase.Vote(requestId);
            // Success returns 204 with no body.
            return NoContent();
        }

        [HttpPost("{requestId:int}/unvote")]
        [Authorize("Guest-Disabled")]
        public async Task<IActionResult> Unvote(int requestId)
        {
            await _unvoteRequestUseCase.Unvote(requestId);
            return NoContent();
        }
    }
}
