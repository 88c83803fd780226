/*
 * Runs cookie-based sign-in for the web app: login, logout, self-registration, password reset and
 * a JSON status endpoint. Posted credentials are checked by AuthenticationUseCase, and on success
 * Authorize issues the cookie under the cookie scheme. SignUp and the reset POST both end by
 * calling the Login POST action, so each path finishes with the user signed in and redirected the
 * same way. OnActionExecuting copies the registration and guest flags into ViewBag before each
 * action runs.
 */
using HelpDesk.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Authentication.Cookies;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using HelpDesk.Models;
using HelpDesk.Mvc;
using System;
using System.Net;
using System.Security.Claims;
using System.Threading.Tasks;
using HelpDesk.Extensions;
using HelpDesk.Filters;
using HelpDesk.Services.UseCases;
using HelpDesk.Services.UseCases.Exceptions;
using Microsoft.AspNetCore.Authentication;
using Newtonsoft.Json;

namespace HelpDesk.Controllers
{
    [NoCache]
    public class AuthController : Base.BaseController
    {
        public const string Name = "Auth";
        public const string AuthScheme = CookieAuthenticationDefaults.AuthenticationScheme;

        private readonly IUserData _userData;
        private readonly AuthenticationUseCase _authUseCase;
        private readonly IConfigRepository _repository;
        private readonly IHelpDeskAppConfig _appConfig;

        public AuthController(IHelpDeskAppConfig appConfig, IUserData userData, AuthenticationUseCase authUseCase, IConfigRepository repository)
            :base(appConfig)
        {
            _userData = userData;
            _authUseCase = authUseCase;
            _repository = repository;
            _appConfig = appConfig;
        }

        /// <summary>
        /// Only parameterless View() calls pass through this override. Overloads such as
        /// View("Login", credentials) or View(model) skip it and get no LogoUrl. An empty LogoUrl
        /// means no logo file is configured.
        /// </summary>
        public override ViewResult View()
        {
            ViewBag.LogoUrl = string.IsNullOrEmpty(_appConfig.LogoFileName)
                ? ""
                : Url.ActionWithDeployPath("GetLogo", "Logo", new { fileName = _appConfig.LogoFileName });

            return base.View();
        }

        [HttpGet]
        public IActionResult Login()
        {
            return View();
        }

        [HttpPost, HandleUseCaseExceptions]
        public async Task<IActionResult> Login(CredentialsViewModel credentials, string returnUrl = null)
        {
            credentials.EmailOrLogin = credentials.EmailOrLogin.Trim().ToLowerInvariant();
            var authResult = await _authUseCase.TryGetUserData(credentials.EmailOrLogin, credentials.Password);
            if (!authResult.Success)
            {
                // The empty key makes this a model-level error rather than one tied to a single
                // field.
                ModelState.AddModelError(string.Empty, Resources.LoginFailed);
                return View("Login", credentials);
            }

            var user = authResult.Data;
            await Authorize(credentials, user);
            // A returnUrl that does not already start with AppRoot (minus its leading '~') is
            // treated as relative to the application root and combined with it.
            returnUrl = WebUtility.UrlDecode(returnUrl);
            if (returnUrl != null && !returnUrl.StartsWith(AppRoot.TrimStart('~')))
            {
                returnUrl = AppRoot.CombineWithRelativeUrl(returnUrl);
            }
            // Without a local return URL the user is sent to the application root.
            return Redirect(returnUrl != null && Url.IsLocalUrl(returnUrl) ? returnUrl : AppRoot);
        }

        /// <summary>
        /// Returns 204 No Content rather than a redirect, so the caller decides where to navigate
        /// after the cookie is cleared.
        /// </summary>
        [Authorize("Guest-Disabled")]
        [HttpPost]
        public async Task<IActionResult> LogOut()
        {
            await HttpContext.SignOutAsync(AuthScheme);
            
            return NoContent();
        }

        [HttpGet]
        public IActionResult SignUp()
        {
            if (!_appConfig.IsRegistrationAllowed)
            {
                return RedirectToActionWithDeployPath("Login");
            }
            return View();
        }

        [HttpPost, HandleUseCaseExceptions]
        public async Task<IActionResult> SignUp(SignUpModel model, string returnUrl = null)
        {
            // The POST re-checks the flag because the GET check does not stop a direct form post.
            if (!_appConfig.IsRegistrationAllowed)
            {
                return RedirectToActionWithDeployPath("Login");
            }

            if (!ViewData.ModelState.IsValid)
            {
                return View(model);
            }

            await _authUseCase.CreateRequester(new Requester
            {
                Email = model.Email,
                FirstName = model.FirstName,
                LastName = model.LastName,
                Password = model.Password
            });

            // Reusing Login with the new account's email and plain password applies the same
            // normalization and returnUrl handling as a normal sign-in. RememberMe stays at its
            // default here.
            var credentials = new CredentialsViewModel
            {
                EmailOrLogin = model.Email,
                Password = model.Password,
            };

            return await Login(credentials, returnUrl);
        }

        [HttpGet]
        [ServiceFilter(typeof(UserDataFilter))]
        public IActionResult Status()
        {
            // userName joins first and last name with a single space. userData is serialized in
            // full alongside it.
            return Json(new
            {
                userName = string.Format("{0} {1}", _userData.FirstName, _userData.LastName),
                userData = _userData
            });
        }

        [HttpGet]
        public IActionResult Forgot()
        {
            return View();
        }

        [HttpPost]
        [HandleUseCaseExceptions]
        public async Task<IActionResult> Forgot(ForgotPasswordViewModel model)
        {
            // Redirects to ForgotSent whenever RequestForgotPasswordToken returns without
            // throwing. Exceptions are left to HandleUseCaseExceptions.
            await _authUseCase.RequestForgotPasswordToken(model.Email);
            return RedirectToActionWithDeployPath("ForgotSent");
        }

        [HttpGet]
        public IActionResult ForgotSent()
        {
            return View();
        }

        [HttpGet]
        public IActionResult LegacyResetPassword(Guid activationKey)
        {
            // Maps the activationKey parameter onto the token parameter that ResetPassword
            // expects.
            return RedirectToActionWithDeployPath("ResetPassword", AuthController.Name, new { token = activationKey });
        }

        [HttpGet]
        public async Task<IActionResult> ResetPassword(Guid token)
        {
            try
            {
                // A token that fails validation raises ErrorResponseException, which shows
                // ResetTokenNotFound instead of the form. A valid token is carried into the model
                // so the POST can send it back.
                await _authUseCase.ValidateForgotPasswordToken(token);
                return View(new ResetPasswordViewModel {Token = token});
            }
            catch (ErrorResponseException)
            {
                return View("ResetTokenNotFound");
            }
        }

        [HttpPost]
        [HandleUseCaseExceptions]
        public async Task<IActionResult> ResetPassword(ResetPasswordViewModel model)
        {
            // SetNewPassword returns the updated user. Their email and the new password are then
            // used to sign in, with no returnUrl, so the redirect goes to AppRoot.
            var user = await _authUseCase.SetNewPassword(model.Token, model.Password);
            return await Login(new CredentialsViewModel
            {
                EmailOrLogin = user.Email,
                Password = model.Password
            });
        }

        private async Task Authorize(CredentialsViewModel credentials, UserBase user)
        {
            // RememberMe is passed through unchanged, so the cookie's persistence follows the
            // login form's checkbox.
            await HttpContext.RefreshAuthorizationInfo(AuthScheme, credentials.EmailOrLogin, credentials.RememberMe, user);
        }

        public override void OnActionExecuting(ActionExecutingContext context)
        {
            ViewBag.IsRegistrationAllowed = _appConfig.IsRegistrationAllowed;
            ViewBag.IsGuestAllowed = _appConfig.IsGuestAllowed;

            // ViewBag values are set before the base call so they are present for every action in
            // this controller.
            base.OnActionExecuting(context);
        }
    }
}
