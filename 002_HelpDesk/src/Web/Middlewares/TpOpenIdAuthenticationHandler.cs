/*
 * Extends the OpenID Connect handler so its nonce and correlation cookies are scoped to the
 * tenant's deploy path. It also makes the oidc scheme ignore requests when the app config turns
 * OpenID Connect off. StartupAuth registers it under the name oidc.
 */
using System.Threading.Tasks;

using HelpDesk.Services.Interfaces;
using HelpDesk.Web.Extensions;

using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

using Newtonsoft.Json;

using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Http.Features.Authentication;

namespace HelpDesk.Web.Middlewares
{
	public class TpOpenIdAuthenticationHandler : OpenIdConnectHandler
	{
		// because multi tenant app behind a single host we need to override default paths
		public TpOpenIdAuthenticationHandler(IOptionsMonitor<OpenIdConnectOptions> options, ILoggerFactory logger, HtmlEncoder htmlEncoder, UrlEncoder encoder, ISystemClock clock)
			: base(options, logger, htmlEncoder, encoder, clock)
		{
		}

		protected override Task HandleChallengeAsync(AuthenticationProperties properties)
		{
			string callbackPath = $"{Request.GetAccountDeployPath()}/signin-oidc";

			// The base challenge writes these cookies, so the paths must be set before calling it.
			// With deploy path "acme" both get "/acme/signin-oidc" and are sent back only on that
			// callback.
			Options.NonceCookie.Path = Options.CorrelationCookie.Path = callbackPath;

			return base.HandleChallengeAsync(properties);
		}

		public override Task<bool> ShouldHandleRequestAsync()
		{
			IHelpDeskAppConfig appConfig = this.Request.HttpContext.RequestServices.GetService<IHelpDeskAppConfig>();

			// Returning false stops the handler from treating the callback path as its own.
			if (this.Scheme.Name == "oidc" && !appConfig.UseOpenIdConnect)
			{
				return Task.FromResult(false);
			}

			return base.ShouldHandleRequestAsync();
		}
	}
}
