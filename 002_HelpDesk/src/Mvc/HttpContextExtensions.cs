/*
 * Turns a user loaded from the tracker into the cookie sign-in of the current request, replacing
 * the claims that request carries.
 */
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading.Tasks;
using HelpDesk.Services.Dto;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;

namespace HelpDesk.Mvc
{
    public static class HttpContextExtensions
    {
        /// <summary>
        /// Signs the user in again with the claims UserDataFilter and the authorization handlers
        /// read; the cookie outlives the browser session when rememberMe is set.
        /// </summary>
        public static async Task RefreshAuthorizationInfo(this HttpContext context, string scheme, string login, bool rememberMe, UserBase user)
        {
            // A User with IsAdministrator true gets Administrator, any other User gets User, and
            // any other UserBase, such as a Requester, gets Requester; Startup's Admin-Available
            // policy requires Administrator.
            var role = user is User staff
                ? (staff.IsAdministrator == true ? "Administrator" : "User")
                : "Requester";
            // UserData carries the id, which Startup's Guest-Disabled policy requires to be
            // present; a null Id becomes an empty string, and the other null values become empty
            // strings because Claim rejects a null value.
            var claims = new List<Claim>
            {
                new Claim(ClaimTypes.UserData, user.Id.ToString()),
                new Claim(ClaimTypes.Role, role),
                new Claim(ClaimTypes.NameIdentifier, login ?? string.Empty),
                new Claim(ClaimTypes.Email, user.Email ?? string.Empty),
                new Claim(ClaimTypes.Name, user.FirstName ?? string.Empty),
                new Claim(ClaimTypes.Surname, user.LastName ?? string.Empty)
            };
            // Naming the Name and Role claim types makes Identity.Name return the first name and
            // IsInRole check the role claim.
            var principal = new ClaimsPrincipal(new ClaimsIdentity(claims, scheme, ClaimTypes.Name, ClaimTypes.Role));
            await context.SignInAsync(scheme, principal, new AuthenticationProperties { IsPersistent = rememberMe });
        }
    }
}
