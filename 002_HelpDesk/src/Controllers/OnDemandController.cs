/*
 * Exposes two cross-origin endpoints under api/v1/ondemand that pass their input straight to use
 * cases. One registers an account from a route name and a JSON configuration body. The other
 * returns help desk configuration looked up from the Tp-Token request header. Unlike the other
 * controllers, it extends Controller directly rather than AuthorizedController.
 */
using System.Threading.Tasks;
using HelpDesk.Mvc;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;
using System;

namespace HelpDesk.Controllers
{
    [Route("api/v1/[controller]")]
    [NoCache]
    [HandleUseCaseExceptions]
    [EnableCors("Allow-All-Origins")]
    public class OnDemandController : Controller
    {
        readonly RegisterOnDemandAccountUseCase _registerAccountUseCase;
        readonly GetHelpDeskConfigUseCase _getHelpDeskConfig;

        public OnDemandController(RegisterOnDemandAccountUseCase registerAccountUseCase, GetHelpDeskConfigUseCase getHelpDeskConfig)
        {
            _registerAccountUseCase = registerAccountUseCase;
            _getHelpDeskConfig = getHelpDeskConfig;
        }

        [HttpPost("register/{account}")]
        public async Task<IActionResult> Register([FromRoute] string account, [FromBody] Services.Dto.InMemoryConfig config)
        {
            // The response carries no body, so the caller learns only that Register finished
            // without throwing.
            await _registerAccountUseCase.Register(account, config);

            return NoContent();
        }

        [HttpGet("config")]
        public async Task<IActionResult> Config()
        {
            var config = await _getHelpDeskConfig.Get(Request.Headers["Tp-Token"]);

            return new ObjectResult(config);
        }
    }
}
