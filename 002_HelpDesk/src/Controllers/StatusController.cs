/*
 * Answers requests on its route with an empty 204 response, calling no services.
 */
using Microsoft.AspNetCore.Mvc;
using HelpDesk.Mvc;

namespace HelpDesk.Controllers
{
    [Route("api/v1/[controller]")]
    [NoCache]
    public class StatusController : Controller
    {
        public IActionResult Index()
        {
            return NoContent();
        }
    }
}
