/*
 * Returns client configuration values as small JSON objects: the webmaster location from app
 * config and the app host and path from the global settings use case. NoStore tells clients and
 * proxies not to keep these responses, so a changed setting shows on the next call.
 */
using System.Threading.Tasks;
using HelpDesk.Mvc;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;
using Microsoft.AspNetCore.Mvc;

namespace HelpDesk.Controllers
{
    [Route("api/v1/[controller]")]
    [HandleUseCaseExceptions]
    [ResponseCache(NoStore = true)]
    public class ConfigController : Base.BaseController
    {
        readonly IHelpDeskAppConfig _appConfig;
        readonly GetGlobalSettingsUseCase _getGlobalSettingsUseCase;

        #region Constructor
        public ConfigController(IHelpDeskAppConfig appConfig, GetGlobalSettingsUseCase getGlobalSettingsUseCase)
            : base(appConfig)
        {
            _appConfig = appConfig;
            _getGlobalSettingsUseCase = getGlobalSettingsUseCase;
        }
        #endregion

        [HttpGet, Route("webmaster")]
        public IActionResult Webmaster() => new ObjectResult(new {
            web_master = _appConfig.WebmasterLocation
        });

        /// <summary>
        /// Global settings are fetched again on every call, not held by the controller.
        /// </summary>
        [HttpGet, Route("app")]
        public async Task<IActionResult> App() => new ObjectResult(new {
            host = (await _getGlobalSettingsUseCase.Get()).AppHostAndPath
        });
    }
}
