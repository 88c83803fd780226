/*
 * Covers sign-in, sign-up, sign-out, password reset and page access through non-ajax clients that
 * do not follow redirects, so each Location header is asserted as sent. Sign-in state rides on the
 * cookie the client keeps between requests. /Auth/Status is read back to see which user the portal
 * resolves. One test drives HandleUseCaseExceptionsAttribute by hand to check that a shared filter
 * instance keeps view data per request. TrackerOf reaches into the tracker server's services to
 * read the reset tokens it issued.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using HelpDesk.Services.UseCases.Exceptions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Xunit;

namespace HelpDesk.Tests
{
    public class PagesTests
    {
        [Fact]
        public async Task SignIn_RequesterGetsCookieAndIsRedirectedUnderTheAppRoot()
        {
            using (var portal = new Portal())
            {
                var client = portal.Client(ajax: false);
                // The login is padded with spaces and mixed in case, and the test expects it to
                // match the account anyway.
                var response = await client.PostAsync("/Auth/Login?returnUrl=%2Fapi%2Fv1%2Fproduct",
                    Portal.Form(("EmailOrLogin", " Rita@Customer.example "), ("Password", "rita")));

                Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
                Assert.Equal("/api/v1/product", response.Headers.Location.OriginalString);
                var status = await (await client.GetAsync("/Auth/Status")).ReadJson();
                Assert.Equal("Rita Requester", (string)status["userName"]);
                Assert.Equal(20, (int)status["userData"]["Id"]);

                // A protocol-relative returnUrl leads off the site, so the redirect is expected to
                // fall back to the root.
                var external = await client.PostAsync("/Auth/Login?returnUrl=%2F%2Fevil.example%2Fx",
                    Portal.Form(("EmailOrLogin", "rita@customer.example"), ("Password", "rita")));
                Assert.Equal("/", external.Headers.Location.OriginalString);
            }
        }

        [Fact]
        public async Task SignIn_StaffLoginResolvesAsAdministrator()
        {
            using (var portal = new Portal())
            {
                var client = await portal.SignedIn("admin", "admin");
                var status = await (await client.GetAsync("/Auth/Status")).ReadJson();
                Assert.True((bool)status["userData"]["IsAdministrator"]);
                // Role arrives as an integer and is cast to UserEntityKind so the assertion
                // compares by name.
                Assert.Equal("Technician", ((Services.Dto.UserEntityKind)(int)status["userData"]["Role"]).ToString());
            }
        }

        [Fact]
        public async Task SignIn_WrongPasswordShowsTheFormAgainAndAnEmptyFieldIsRefused()
        {
            using (var portal = new Portal())
            {
                var client = portal.Client(ajax: false);
                var wrong = await client.PostAsync("/Auth/Login", Portal.Form(("EmailOrLogin", "rita@customer.example"), ("Password", "nope")));
                // A wrong password answers 200 with the form and the LoginFailed resource text
                // rather than redirecting.
                Assert.Equal(HttpStatusCode.OK, wrong.StatusCode);
                Assert.Contains(Controllers.Resources.LoginFailed, await wrong.Content.ReadAsStringAsync());

                var empty = await client.PostAsync("/Auth/Login", Portal.Form(("EmailOrLogin", ""), ("Password", "x")));
                // An empty login fails validation with 400, unlike a wrong password, which
                // re-renders the form.
                Assert.Equal(HttpStatusCode.BadRequest, empty.StatusCode);
                Assert.Contains("Email or login is required", await empty.Content.ReadAsStringAsync());
            }
        }

        [Fact]
        public void FormErrors_ShowTheViewWithTheViewDataOfTheirOwnRequest()
        {
            // MVC shares one instance of a filter attribute between the requests of an action.
            var filter = new Mvc.HandleUseCaseExceptionsAttribute();
            // Each call builds a fresh context around a new Probe controller, so each context has
            // its own ViewData.
            ActionExecutingContext Executing() => new ActionExecutingContext(
                new ActionContext(new DefaultHttpContext(), new RouteData(), new ControllerActionDescriptor { ActionName = "Login" }),
                new List<IFilterMetadata>(), new Dictionary<string, object>(), new Probe());
            // The first request enters the filter, then a second request passes through the same
            // instance before the first one fails. A filter holding only the latest request's
            // state would now point at the second request.
            var first = Executing();
            filter.OnActionExecuting(first);
            filter.OnActionExecuting(Executing());

            var failed = new ExceptionContext(first, new List<IFilterMetadata>()) { Exception = new ErrorResponseException("Invalid") };
            filter.OnException(failed);
            // The ViewResult must carry the ViewData of the first controller, the request the
            // exception came from.
            Assert.Same(((Controller)first.Controller).ViewData, ((ViewResult)failed.Result).ViewData);
        }

        /// <summary>
        /// An empty controller, so each context holds an object with its own ViewData.
        /// </summary>
        private class Probe : Controller
        {
        }

        [Fact]
        public async Task SignUp_CreatesTheRequesterWithNotificationsRestoredAndSignsIn()
        {
            using (var portal = new Portal())
            {
                var client = portal.Client(ajax: false);
                var response = await client.PostAsync("/Auth/SignUp", Portal.Form(("Email", "una@customer.example"),
                    ("FirstName", "Una"), ("LastName", "Ung"), ("Password", "pw")));

                Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
                var status = await (await client.GetAsync("/Auth/Status")).ReadJson();
                Assert.Equal("una@customer.example", (string)status["userData"]["Email"]);
                // Reads the global settings straight from the tracker to confirm that sign-up left
                // both notify flags true.
                var settings = await portal.Tracked("globalSettings", "{notifyRequester,notifyAutoCreatedRequester}");
                Assert.True((bool)settings[0]["notifyRequester"] && (bool)settings[0]["notifyAutoCreatedRequester"]);
            }
        }

        [Fact]
        public async Task SignUp_RedirectsToLoginWhenRegistrationIsNotAllowed()
        {
            using (var portal = new Portal(new Dictionary<string, string> { ["isRegistrationAllowed"] = "false" }))
            {
                var response = await portal.Client(ajax: false).GetAsync("/Auth/SignUp");
                Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
                // With registration off, the sign-up page redirects to login instead of rendering.
                Assert.Equal("/Auth/Login", response.Headers.Location.OriginalString);
            }
        }

        [Fact]
        public async Task SignOut_AnswersNoContentAndClearsTheCookie()
        {
            using (var portal = new Portal())
            {
                var client = await portal.SignedIn("rita@customer.example", "rita");
                Assert.Equal(HttpStatusCode.NoContent, (await client.PostAsync("/Auth/LogOut", null)).StatusCode);
                var status = await (await client.GetAsync("/Auth/Status")).ReadJson();
                // After logout the cookie no longer identifies Rita, so Status reports a guest.
                Assert.True((bool)status["userData"]["IsGuest"]);
            }
        }

        [Fact]
        public async Task ForgottenPassword_RequestsTheTokenAndResetSignsInWithTheNewPassword()
        {
            using (var portal = new Portal())
            {
                var client = portal.Client(ajax: false);
                var forgot = await client.PostAsync("/Auth/Forgot", Portal.Form(("Email", "sam@customer.example")));
                Assert.Equal("/Auth/ForgotSent", forgot.Headers.Location.OriginalString);
                // Exactly one reset token must exist on the tracker after the request, and that
                // token is used in every step below.
                var token = Assert.Single(TrackerOf(portal).ResetTokens.Keys);

                Assert.Contains("Reset password", await client.GetStringAsync("/Auth/ResetPassword?token=" + token));
                // A freshly generated GUID was never issued, so the page reports the link as not
                // found.
                Assert.Contains("Reset link not found", await client.GetStringAsync("/Auth/ResetPassword?token=" + System.Guid.NewGuid()));
                // The old activationKey link redirects to the token-based reset page with the same
                // value.
                var legacy = await client.GetAsync("/Auth/LegacyResetPassword?activationKey=" + token);
                Assert.Equal("/Auth/ResetPassword?token=" + token, legacy.Headers.Location.OriginalString);

                var reset = await client.PostAsync("/Auth/ResetPassword", Portal.Form(("Token", token), ("Password", "fresh")));
                Assert.Equal(HttpStatusCode.Redirect, reset.StatusCode);
                // SignedIn asserts a 302 from login, so this line fails unless the new password
                // works.
                await portal.SignedIn("sam@customer.example", "fresh");
            }
        }

        [Fact]
        public async Task PortalPage_NeedsSignInUnlessGuestsAreAllowed_ActivationPageIsOpen()
        {
            using (var portal = new Portal())
            {
                var anonymous = portal.Client(ajax: false);
                var response = await anonymous.GetAsync("/");
                Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
                // Anonymous requests for the root go to the login page; only the path prefix is
                // checked, not the query.
                Assert.StartsWith("/auth/login", response.Headers.Location.AbsolutePath);
                Assert.Equal(HttpStatusCode.OK, (await anonymous.GetAsync("/activateUser")).StatusCode);

                var client = await portal.SignedIn("rita@customer.example", "rita");
                Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/")).StatusCode);
            }
            // With isGuestAllowed an anonymous client gets the root page directly.
            using (var portal = new Portal(new Dictionary<string, string> { ["isGuestAllowed"] = "true" }))
            {
                Assert.Equal(HttpStatusCode.OK, (await portal.Client(ajax: false).GetAsync("/")).StatusCode);
            }
        }

        [Fact]
        public async Task ErrorPage_KeepsTheStatusAndNamesTheWebmasterForOtherErrors()
        {
            using (var portal = new Portal())
            {
                var client = portal.Client(ajax: false);
                var notFound = await client.GetAsync("/no/such/page");
                Assert.Equal(HttpStatusCode.NotFound, notFound.StatusCode);
                // The rendered page HTML-encodes the apostrophe, so the expected text is written
                // in encoded form.
                Assert.Contains("This page doesn&#x27;t exist!", await notFound.Content.ReadAsStringAsync());

                var error = await client.GetAsync("/ServerError/500");
                Assert.Equal(HttpStatusCode.InternalServerError, error.StatusCode);
                // For an error other than 404 the page is expected to show the configured
                // webmaster address.
                Assert.Contains("webmaster@helpdesk.example", await error.Content.ReadAsStringAsync());
            }
        }

        [Fact]
        public async Task WidgetPage_ShownWhenRegistrationIsAllowedElseRedirectedToNotFound()
        {
            using (var portal = new Portal())
            {
                Assert.Equal(HttpStatusCode.OK, (await portal.Client(ajax: false).GetAsync("/widget")).StatusCode);
            }
            using (var portal = new Portal(new Dictionary<string, string> { ["isRegistrationAllowed"] = "false" }))
            {
                var response = await portal.Client(ajax: false).GetAsync("/widget");
                // Without registration the widget redirects to the 404 error page instead of
                // answering 404 itself.
                Assert.Equal("/ServerError/404", response.Headers.Location.OriginalString);
            }
        }

        internal static TrackerServer.Tracker TrackerOf(Portal portal)
        {
            // Resolves the Tracker from the tracker server's service provider so tests can read
            // its state, such as ResetTokens, directly. The result is null if no Tracker is
            // registered.
            return portal.Tracker.Services.GetService(typeof(TrackerServer.Tracker)) as TrackerServer.Tracker;
        }
    }
}
