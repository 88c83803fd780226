/*
 * Renders the shared Error view for a status code taken from the path. It shows a not-found title
 * for 404, and a server-error title with webmaster contact for every other code.
 */
using System.Net;
using HelpDesk.Controllers.Base;
using HelpDesk.Models;
using HelpDesk.Services.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace HelpDesk.Controllers
{
    public class ErrorController : BaseController
    {
        public const string Name = "ServerError";

        #region Constructor
        public ErrorController(IHelpDeskAppConfig appConfig) : base(appConfig)
        {
        }
        #endregion

        /// <summary>
        /// Name is also the first route segment, giving /ServerError/{statusCode}.
        /// </summary>
        [HttpGet, Route("/" + Name + "/{statusCode}")]
        public IActionResult ServerError(int statusCode)
        {
            var title = string.Empty;
            var message = string.Empty;

            // For example, 404 maps to NotFound, while 500 or any other int takes the else branch.
            var statusCodeResult = (HttpStatusCode) statusCode;
            if (statusCodeResult == HttpStatusCode.NotFound)
            {
                title = "This page doesn't exist!";
            }
            else
            {
                title = "Unhandled Service Desk server error occured";
                message = $"Please contact {AppConfig.WebmasterLocation}";
            }

            // This keeps the requested status on the rendered page instead of 200.
            Response.StatusCode = statusCode;

            return View("Error", new ErrorPageModel
            {
                Title = title, 
                Message = message
            });
        }
    }
}
