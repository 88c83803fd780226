/*
 * Registers cookie authentication as the default scheme and, only when an auth service URL is
 * configured, an OpenID Connect scheme named oidc that signs in through those cookies. BuildPath
 * makes every redirect absolute under the tenant's deploy path, forcing https in Kubernetes. After
 * the provider returns, OnTokenValidated loads the user through AuthenticationUseCase, rebuilds
 * the principal and stores the id token as a claim. The sign-out handler later sends that claim as
 * the id_token_hint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Authentication;
using System.Security.Claims;
using System.Security.Principal;
using System.Threading.Tasks;

using HelpDesk.Extensions;
using HelpDesk.Mvc;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;
using HelpDesk.Web.Extensions;
using HelpDesk.Web.Middlewares;
using HelpDesk.Web.Models;

using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Formatters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;

namespace HelpDesk.Web
{
	public static class StartupAuth
	{
		public static void ConfigureAuthentication(this IServiceCollection services, IHelpDeskInfrastructureConfig config, IHostingEnvironment env)
		{
			string BuildPath(HttpRequest request)
			{
				string deployPath = request.GetAccountDeployPath();
				string scheme = env.IsKubernetesEnvironment() ? "https" : request.Scheme;

				return $"{scheme}://{request.Host}{request.PathBase}{deployPath}";
			}

			AuthenticationBuilder authBuilder = services.AddAuthentication("Cookies")
				.AddCookie("Cookies", "Cookies", options =>
				{
					options.Cookie.Name = "HelpDesk";
					options.SlidingExpiration = true;
					options.Events = new CookieAuthenticationEvents
					{
						OnSigningIn = context =>
						{
							// The reduced set is read first, then all incoming items are dropped and
							// only that set is written back, which keeps the cookie small.
							IEnumerable<KeyValuePair<string, string>> properties =
								context.Properties.ReduceAuthenticationProperties().ToList();

							context.Properties.Items.Clear();

							properties.ForEach(item =>
							{
								context.Properties.Items.Add(item.Key, item.Value);
							});

							return Task.CompletedTask;
						},
						OnRedirectToLogin = context =>
						{
							// Sends unauthenticated users to the app's own login route under the
							// deploy path instead of the cookie handler's default login path.
							context.Response.Redirect($"{BuildPath(context.Request)}/auth/login");

							return Task.CompletedTask;
						}
					};
				});

			if (!string.IsNullOrWhiteSpace(config.AuthServiceUrl))
			{
				// AddRemoteScheme does not register the post-configure step that AddOpenIdConnect
				// normally adds to fill in OpenID Connect defaults. TryAddEnumerable adds it once,
				// even if this code runs again.
				authBuilder.Services.TryAddEnumerable(
					ServiceDescriptor.Singleton<IPostConfigureOptions<OpenIdConnectOptions>, OpenIdConnectPostConfigureOptions>());
				
				authBuilder.AddRemoteScheme<OpenIdConnectOptions, TpOpenIdAuthenticationHandler>(
					"oidc",
					"oidc",
					options =>
					{
						options.SignInScheme = "Cookies";
						options.Authority = config.AuthServiceUrl;
						options.MetadataAddress = config.AuthServiceMetadataUrl;
						// Metadata may be fetched over plain http only in Development.
						options.RequireHttpsMetadata = !env.IsDevelopment();
						options.ClientId = "helpdesk";
						options.ClientSecret = "CLIENT_SECRET_PLACEHOLDER";
						// Hybrid flow: the authorization code and the id token come back together,
						// and the user info endpoint is then queried for more claims.
						options.ResponseType = "code id_token";
						options.Scope.Add("openid");
						options.Scope.Add("email");
						options.GetClaimsFromUserInfoEndpoint = true;
						// The tokens are kept in the authentication properties, though OnSigningIn
						// then trims those properties to the reduced set.
						options.SaveTokens = true;
						options.DisableTelemetry = true;

						options.Events = new OpenIdConnectEvents
						{
							OnRedirectToIdentityProvider = context =>
							{
								IHelpDeskConnectionConfig conn =
									context.HttpContext.RequestServices.GetService<IHelpDeskConnectionConfig>();

								// Only sign-in requests get the rewritten redirect URI. With TpUrl
								// W it becomes the base path plus "/signin-oidc?workspace=W",
								// matching the callback path that TpOpenIdAuthenticationHandler
								// sets on its cookies.
								if (context.ProtocolMessage.RequestType == OpenIdConnectRequestType.Authentication)
								{
									context.ProtocolMessage.RedirectUri =
										$"{BuildPath(context.Request)}/signin-oidc" +
										$"?workspace={conn.TpUrl}";
								}

								return Task.CompletedTask;
							},
							OnRedirectToIdentityProviderForSignOut = context =>
							{
								// Reads the id_token claim added in OnTokenValidated; if the claim
								// is absent, the hint stays null.
								string idToken = context.HttpContext.User.FindFirst("id_token")?.Value;

								context.ProtocolMessage.IdTokenHint = idToken;
								context.ProtocolMessage.PostLogoutRedirectUri = $"{BuildPath(context.Request)}";

								return Task.CompletedTask;
							},
							OnTokenValidated = async context =>
							{
								AuthenticationUseCase authUseCase =
									context.HttpContext.RequestServices.GetService<AuthenticationUseCase>();
								// The provider must supply a NameIdentifier claim. Without it,
								// userIdClaim is null and the next line throws.
								Claim userIdClaim = context.Principal.Claims.FirstOrDefault(c => c.Type == ClaimTypes.NameIdentifier);

								AuthenticationUseCase.UseCaseResult<UserBase> userResult =
									await authUseCase.TryGetUserData(userIdClaim.Value);

								// A failed lookup aborts the sign-in with AuthenticationException
								// instead of issuing a cookie for an unknown user.
								if (!userResult.Success)
								{
									throw new AuthenticationException("Failed to receive user info");
								}

								string idToken = context.ProtocolMessage.IdToken;
								List<Claim> claims = context.Principal.Claims.BuildOidcClaims(userResult.Data).ToList();

								// Keeping the id token as a claim puts it in the auth cookie, so
								// it is available at sign-out.
								claims.Add(new Claim("id_token", idToken));

								// After sign-in the browser returns to the tenant's base path.
								context.Properties.RedirectUri = BuildPath(context.Request);
								// Passing ClaimTypes.Name and ClaimTypes.Role makes Identity.Name
								// and IsInRole read those claim types from the rebuilt list.
								context.Principal = new ClaimsPrincipal(new ClaimsIdentity(claims,
									context.Principal.Identity.AuthenticationType,
									ClaimTypes.Name,
									ClaimTypes.Role));
							}
						};
					});
			}
		}
	}
}
