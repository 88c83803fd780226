/*
 * Serves GET requests on its versioned API route by awaiting the request-type use case and
 * wrapping whatever it returns in an ObjectResult, so ASP.NET Core content negotiation chooses the
 * response format.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using HelpDesk.Controllers.Base;
using HelpDesk.Mvc;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;

namespace HelpDesk.Controllers
{
    [Route("api/v1/[controller]")]
    [NoCache]
    [HandleUseCaseExceptions]
    public class RequestTypeController : BaseController
    {
        /// <summary>
        /// Injected once through the constructor and reused for every request.
        /// </summary>
        readonly GetRequestTypesUseCase _getRequestTypesUseCase;

        public RequestTypeController(
            IHelpDeskAppConfig appConfig,
            GetRequestTypesUseCase getRequestTypesUseCase
            ) : base(appConfig)
        {
            _getRequestTypesUseCase = getRequestTypesUseCase;
        }

        [HttpGet]
        public async Task<IActionResult> GetRequestTypes()
        {
            var result = await _getRequestTypesUseCase.Get();
            return new ObjectResult(result);
        }
    }
}
