/*
 * Abstract base for controllers whose actions need an authenticated user and also run
 * UserDataFilter, which is resolved from the service container.
 */
using HelpDesk.Filters;
using Microsoft.AspNetCore.Authorization;
using HelpDesk.Services.Interfaces;
using Microsoft.AspNetCore.Mvc;

namespace HelpDesk.Controllers.Base
{
    [Authorize]
    [ServiceFilter(typeof(UserDataFilter))]
    public abstract class AuthorizedController : BaseController
    {
        protected AuthorizedController(IHelpDeskAppConfig appConfig) : base(appConfig)
        {
        }
    }
}
