/*
 * Serves help desk configuration over HTTP, keyed by a token in the route. GET passes the token to
 * the get use case and returns its result. POST builds an InMemoryConfig from the posted DTO and
 * the injected current config, passes it to the save use case, and returns 200.
 */
using HelpDesk.Mvc;
using System.Threading.Tasks;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;
using Microsoft.AspNetCore.Mvc;

namespace HelpDesk.Controllers
{
    /// <summary>
    /// The [controller] token resolves to the class name without its Controller suffix, giving
    /// api/v1/HelpDeskConfig.
    /// </summary>
    [Route("api/v1/[controller]")]
    [HandleUseCaseExceptions]
    public class HelpDeskConfigController : Controller
    {
        private readonly GetHelpDeskConfigUseCase _getHelpDeskConfigUseCase;
        private readonly SaveHelpDeskConfigUseCase _saveHelpDeskConfigUseCase;

        public HelpDeskConfigController(GetHelpDeskConfigUseCase getHelpDeskConfigUseCase, SaveHelpDeskConfigUseCase saveHelpDeskConfigUseCase)
        {
            _getHelpDeskConfigUseCase = getHelpDeskConfigUseCase;
            _saveHelpDeskConfigUseCase = saveHelpDeskConfigUseCase;
        }

        /// <summary>
        /// The route name lets other code generate this URL by name.
        /// </summary>
        [HttpGet("{token}", Name = "GetByTokenRoute")]
        public async Task<IActionResult> Get(string token)
        {
            return new ObjectResult(await _getHelpDeskConfigUseCase.Get(token));
        }

        /// <summary>
        /// The current config is resolved from services, not the body, and may be null. For
        /// example, an omitted IsGuestAllowed with current true stays true, and with no current
        /// config it becomes false.
        /// </summary>
        [HttpPost("{token}")]
        public IActionResult Post(string token, [FromBody] ConfigDto configDto, [FromServices] IHelpDeskAppConfig current)
        {
            // An unset flag keeps the current value; the other fields are merged by the use case.
            _saveHelpDeskConfigUseCase.Save(token, new InMemoryConfig
            {
                IsGlobal = configDto.IsGlobal ?? current?.IsGlobal ?? false,
                IsGuestAllowed = configDto.IsGuestAllowed ?? current?.IsGuestAllowed ?? false,
                IsRegistrationAllowed = configDto.IsRegistrationAllowed ?? current?.IsRegistrationAllowed ?? false,
                WebmasterLocation = configDto.WebmasterLocation,
                PortalName = configDto.PortalName,
                TpUrl = configDto.TpUrl,
                TpAuthToken = configDto.TpAuthToken,
                LogoFileName = configDto.LogoFileName,
                DeployPath = configDto.DeployPath
            });
            // Sent with no body once Save returns without throwing.
            return new StatusCodeResult(200);
        }
    }
}
