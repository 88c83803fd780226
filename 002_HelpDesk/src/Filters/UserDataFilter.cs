/*
 * Before each action, reads the current user's claims and fills one UserData object, exposed
 * through the UserData property, with id, login, email, names, role kind and an administrator
 * flag. The UserData claim holds the numeric id, and the Role claim sets both the administrator
 * flag and the role kind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Implementation;
using HelpDesk.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.Logging;

namespace HelpDesk.Filters
{
    [AttributeUsage(AttributeTargets.Class)]
    public class UserDataFilter : ActionFilterAttribute
    {
        readonly UserData _userData = new UserData();

        public IUserData UserData => _userData;

        /// <inheritdoc />
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            var claimValue         = GetClaimValue(context, ClaimTypes.UserData);
            var roleClaim          = GetClaimValue(context, ClaimTypes.Role);
            var nameClaim          = GetClaimValue(context, ClaimTypes.NameIdentifier);
            var emailClaim         = GetClaimValue(context, ClaimTypes.Email);
            var firstNameClaim     = GetClaimValue(context, ClaimTypes.Name);
            var lastNameClaim      = GetClaimValue(context, ClaimTypes.Surname);

            _userData.Id = GetId(claimValue);
            // Compared ignoring case, so "administrator" also sets the flag.
            _userData.IsAdministrator = "Administrator".Equals(roleClaim, StringComparison.OrdinalIgnoreCase);
            _userData.Login = nameClaim;
            _userData.Email = emailClaim;
            _userData.FirstName = firstNameClaim;
            _userData.LastName = lastNameClaim;
            _userData.Role = GetRole(roleClaim);
        }

        private static int? GetId(string claimValue)
        {
            // A missing claim gives null; a present but non-numeric value makes int.Parse throw.
            return claimValue == null ? (int?) null : int.Parse(claimValue);
        }

        private static string GetClaimValue(ActionExecutingContext context, string claimType)
        {
            // Takes the first claim of the given type; a missing claim gives null.
            return context.HttpContext.User.Claims.FirstOrDefault(c => c.Type == claimType)?.Value;
        }

        /// <summary>
        /// Administrators and plain users both map to technicians.
        /// </summary>
        private static readonly Dictionary<string, UserEntityKind> RolesMapping = new Dictionary<string, UserEntityKind>()
        {
            {"Administrator", UserEntityKind.Technician},
            {"User", UserEntityKind.Technician},
            {"Requester", UserEntityKind.Requester}
        };

        private static UserEntityKind GetRole(string claimValue)
        {
            // The lookup is case-sensitive, and missing or unmapped roles give Unknown, so
            // "administrator" gives Unknown even though IsAdministrator is true.
            return claimValue == null || !RolesMapping.ContainsKey(claimValue)
                ? UserEntityKind.Unknown
                : RolesMapping[claimValue];
        }

    }
}
