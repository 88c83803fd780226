/*
 * Serves and replaces the help desk logo. A named logo is fetched through GetLogoUseCase, a
 * built-in SVG is served when no name is given, and an admin upload goes through
 * UploadLogoUseCase. Each action declares its full route because the class has no route prefix.
 */
using System.Linq;
using System.Threading.Tasks;
using HelpDesk.Mvc;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;
using HelpDesk.Controllers.Base;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using HelpDesk.Services.Extensions;


namespace HelpDesk.Controllers
{
    public class LogoController : BaseController
    {
        private readonly UploadLogoUseCase _uploadLogoUseCase;
        private readonly GetLogoUseCase _getLogoUseCase;

        public LogoController(IHelpDeskAppConfig appConfig,
            UploadLogoUseCase uploadLogoUseCase,
            GetLogoUseCase getLogoUseCase)
            : base(appConfig)
        {
            _uploadLogoUseCase = uploadLogoUseCase;
            _getLogoUseCase = getLogoUseCase;
        }


        // GET: /api/v1/logo/{fileName}
        [HttpGet("api/v1/logo/{fileName}")]
        [ResponseCache(Duration = 60 * 10)]
        public async Task<IActionResult> GetLogo(string fileName)
        {
            // Both GET responses may be cached for 600 seconds, so a replaced logo can keep
            // appearing until that time runs out.
            var image = await _getLogoUseCase.GetLogo(fileName);
            return File(image.Content, image.ContentType);
        }


        // GET: /api/v1/logo
        [HttpGet("api/v1/logo")]
        [ResponseCache(Duration = 60 * 10)]
        public IActionResult GetLogo()
        {
            // The ~ path resolves against the web root, so this serves a static file shipped with
            // the app.
            var logoPath = "~/bundle/assets/images/tp-logo-no-tagline.svg";

            return File(logoPath, "image/svg+xml");
        }


        // POST: api/v1/settings/logo
        [HttpPost("api/v1/settings/logo")]
        [HandleUseCaseExceptions]
        [Authorize("Admin-Available")]
        public async Task<IActionResult> PostLogo()
        {
            // Only the first uploaded file is used; a missing or zero-length file yields 400.
            var file = Request.Form.Files.FirstOrDefault();

            if (file != null && file.Length > 0)
            {
                // The stream passes through ToMemoryStream before upload, and the name the use
                // case returns is sent back as JSON.
                var fileName = await _uploadLogoUseCase.Upload(file.ContentType, file.OpenReadStream().ToMemoryStream());

                return Json(fileName);
            }

            return BadRequest("Invalid attachment data");
        }
    }
}
