/*
 * Serves GET api/v1/priority, which returns the request priorities from GetPrioritiesUseCase
 * unchanged, with the app config passed up to the AuthorizedController base.
 */
using System.Threading.Tasks;
using HelpDesk.Controllers.Base;
using HelpDesk.Mvc;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;
using Microsoft.AspNetCore.Mvc;

namespace HelpDesk.Controllers
{
    [Route("api/v1/[controller]")]
    [NoCache]
    [HandleUseCaseExceptions]
    public class PriorityController : AuthorizedController
    {
        readonly GetPrioritiesUseCase _getPrioritiesUseCase;

        public PriorityController(IHelpDeskAppConfig appConfig, GetPrioritiesUseCase getPrioritiesUseCase) 
            :
            base(appConfig)
        {
            _getPrioritiesUseCase = getPrioritiesUseCase;
        }

        [HttpGet]
        public async Task<IActionResult> GetRequestPriorities()
        {
            var priorities = await _getPrioritiesUseCase.GetRequestPriorities();

            // ObjectResult leaves the output format to content negotiation rather than forcing
            // JSON.
            return new ObjectResult(priorities);
        }
    }
}
