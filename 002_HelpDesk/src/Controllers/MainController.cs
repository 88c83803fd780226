/*
 * Serves the main page, plus an /activateUser route that renders the same Index view. It also has
 * an endpoint that passes a JSON feedback body to SendFeedbackUseCase.
 */
using System.Threading.Tasks;
using HelpDesk.Mvc;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;
using HelpDesk.Controllers.Base;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace HelpDesk.Controllers
{
    [HandleUseCaseExceptions]
    public class MainController : AuthorizedController
    {
        public const string Name = "Main";

        private readonly SendFeedbackUseCase _sendFeedbackUseCase;

        public MainController(IHelpDeskAppConfig appConfig, SendFeedbackUseCase sendFeedbackUseCase)
            : base(appConfig)
        {
            _sendFeedbackUseCase = sendFeedbackUseCase;
        }

        [NoCache]
        public IActionResult Index()
        {
            return View();
        }


        /// <summary>
        /// AllowAnonymous exempts this action from authorization applied through the controller, so
        /// a user who is not signed in can reach the page.
        /// </summary>
        [AllowAnonymous]
        [HttpGet("activateUser")]
        public IActionResult ActivateUser()
        {
            return View("Index");
        }


        // POST: api/v1/feedback
        [HttpPost("api/v1/feedback")]
        public async Task<IActionResult> SendFeedback([FromBody] Feedback feedback)
        {
            // Success returns 204 with no body. This route is separate from the widget endpoint at
            // api/v1/feedback/widget.
            await _sendFeedbackUseCase.Send(feedback);
            return NoContent();
        }
    }
}
