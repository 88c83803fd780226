/*
 * Defines a guest requirement and its handler, which lets a request through when the user has a
 * UserData claim or the app config allows guests, and fails it otherwise.
 */
using System;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using HelpDesk.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;

namespace HelpDesk.Filters
{
    public class GuestRequirement : IAuthorizationRequirement
    { }

    public class GuestAllowedAuthorizationHandler : AuthorizationHandler<GuestRequirement>
    {
        readonly IHelpDeskAppConfig _config;

        public GuestAllowedAuthorizationHandler(IHelpDeskAppConfig config)
        {
            _config = config;
        }

        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, GuestRequirement requirement)
        {
            // A null config counts as guests not allowed.
            var guestAllowed =
                _config != null && _config.IsGuestAllowed;
            var authorized =
                context.User.Claims.FirstOrDefault(claim => claim.Type == ClaimTypes.UserData) != null;

            if (authorized || guestAllowed)
            {
                context.Succeed(requirement);
            }
            else
            {
                // Fail marks the whole authorization as failed, so successes from other handlers
                // cannot override it.
                context.Fail();
            }

            return Task.FromResult(0);
        }
    }
}
