/*
 * Serves the public feedback widget: an HTML page, a form post that turns an author and a message
 * into a new request with uploaded attachments, and a query for a project's top-voted open
 * requests. The page and the post are gated by AppConfig.IsRegistrationAllowed; the top-ideas
 * query is not. Posted fields are converted, validated and mapped to a SaveRequest before
 * SendWidgetFeedbackUseCase receives them. Search input is folded into a query string for
 * GetRequestsUseCase.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using HelpDesk.Models;
using HelpDesk.Mvc;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Dto.Validators;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;
using HelpDesk.Services.UseCases.Exceptions;
using HelpDesk.Controllers.Base;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using File = System.IO.File;
using FormFile = HelpDesk.Services.Dto.FormFile;

namespace HelpDesk.Controllers
{
    [Route("api/v1/feedback")]
    [HandleUseCaseExceptions]
    [EnableCors("Allow-All-Origins")]
    public class FeedbackController : BaseController
    {
        public const string Name = "Feedback";

        private readonly SendWidgetFeedbackUseCase _sendFeedbackUseCase;
        private readonly GetRequestsUseCase _getRequestsUseCase;

        public FeedbackController(IHelpDeskAppConfig appConfig,
            SendWidgetFeedbackUseCase sendFeedbackUseCase, GetRequestsUseCase getRequestsUseCase)
            : base(appConfig)
        {
            _sendFeedbackUseCase = sendFeedbackUseCase;
            _getRequestsUseCase = getRequestsUseCase;
        }


        /// <summary>
        /// The leading slash makes this route absolute, so the page is served at /widget and not
        /// under api/v1/feedback.
        /// </summary>
        [Route("/widget")]
        [NoCache]
        public IActionResult Index()
        {
            // With registration disabled, the page is hidden by redirecting to the error page with
            // status code 404.
            if (!AppConfig.IsRegistrationAllowed)
            {
                return this.RedirectToActionWithDeployPath("ServerError", "Error", new {statusCode = 404});
            }

            ViewBag.IsGlobal = AppConfig.IsGlobal;

            return View();
        }


        // POST: api/v1/feedback/widget
        [HttpPost("widget")]
        public async Task<IActionResult> PostWidgetFeedback([FromForm]string author, [FromForm]string message)
        {
            if (!AppConfig.IsRegistrationAllowed)
            {
                return NotFound();
            }

            var requester = author.ConvertTo<Requester>();
            var saveRequestModel = message.ConvertTo<SaveRequestModel>();

            // A null result from either conversion stops the request before any field is checked.
            if (requester == null || saveRequestModel == null)
            {
                throw new ErrorResponseException("Invalid feedback data");
            }

            if (String.IsNullOrWhiteSpace(requester.Email))
            {
                throw new ErrorResponseException("Author email is required");
            }

            if (String.IsNullOrWhiteSpace(saveRequestModel.Name))
            {
                throw new ErrorResponseException("Feedback message is required");
            }

            // attachments:
            IEnumerable<FormFile> attachments = Request.Form.Files.Select(file => new FormFile
            {
                FileName = ContentDispositionHeaderValue.Parse(file.ContentDisposition).FileName.Trim('\"', '\''),
                Content = file.OpenReadStream(),
                ContentType = file.ContentType
            });

            // Each optional id becomes a reference object only when present, so a null ProductId
            // gives a null Project rather than a Project without an id.
            var request = new SaveRequest
            {
                Name = saveRequestModel.Name,
                Description = saveRequestModel.Description,
                Project = saveRequestModel.ProductId == null ? null : new Project { Id = saveRequestModel.ProductId },
                Priority = saveRequestModel.PriorityId == null ? null : new Priority { Id = saveRequestModel.PriorityId },
                RequestType = saveRequestModel.RequestTypeId == null ? null : new RequestType { Id = saveRequestModel.RequestTypeId },
                IsPrivate = saveRequestModel.IsPrivate,
                CustomFields = saveRequestModel.CustomFields
            };

            // attachments is a deferred Select, so each upload's stream is opened only when the
            // use case enumerates it. File names come from Content-Disposition with surrounding
            // quotes trimmed.
            var newRequest = await _sendFeedbackUseCase.SendFeedback(requester, request, attachments);

            return Json(newRequest);
        }


        // GET: /api/v1/feedback/top/{productId}
        [HttpGet("top/{productId:int}")]
        public async Task<IActionResult> GetTopIdeas(int productId, string search, int take = 10)
        {
            // Only non-final requests of the project are listed; productId 5 gives project.id=5
            // and entityState.isFinal=false.
            var rqlRequest = $"project.id={productId} and entityState.isFinal=false";

            if (!String.IsNullOrWhiteSpace(search))
            {
                // Backslashes are doubled before quotes are escaped, so the backslash added for a
                // quote is not doubled again: a"b becomes a\"b, and a\b becomes a\\b.
                var escapedSearch = search.Replace("\\", "\\\\").Replace("\"", "\\\"");
                rqlRequest += $" and (name.Contains(\"{escapedSearch}\") or description.Contains(\"{escapedSearch}\"))";
            }

            // Most votes come first, and newer requests break ties; take defaults to 10.
            var requests = await _getRequestsUseCase.Get(rqlRequest, "votesCount desc, createDate desc", take: take);

            return Json(requests);
        }
    }
}
