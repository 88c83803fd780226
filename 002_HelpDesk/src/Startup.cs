/*
 * Wires the portal: MVC with Newtonsoft JSON, cookie authentication with guest-aware
 * authorization, and the services that reach the tracker. The hosting mode picks the config
 * source. On-demand hosting reads account configs through object storage with an in-memory cache
 * and a parser for account names, while on-site hosting reads a single config from settings. Each
 * request scope resolves IHelpDeskConfig once from the repository and exposes it as both the app
 * and the connection config, which the REST client and the use cases depend on. Every class marked
 * with UseCaseAttribute is registered per scope by reflection.
 */
using System.Linq;
using System.Reflection;
using System.Security.Claims;
using HelpDesk.Controllers;
using HelpDesk.Extensions;
using HelpDesk.Filters;
using HelpDesk.Middlewares;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Implementation;
using HelpDesk.Services.Implementation.ObjectStorage;
using StatsN;
using AccountNameParser = HelpDesk.Services.Implementation.Hosting.AccountNameParser;
using IAccountNameProvider = HelpDesk.Services.Implementation.Hosting.IAccountNameProvider;
using OnDemandHostingValues = HelpDesk.Services.Implementation.Hosting.OnDemandHostingValues;
using HelpDesk.Services.Implementation.Monitoring;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.Interfaces.Network;
using HelpDesk.Services.UseCases.ErrorHandling;
using HelpDesk.Web;
using HelpDesk.Web.Middlewares;
using HelpDesk.Web.Mvc;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Diagnostics;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Serialization;
using Prometheus;
using IApiUrls = HelpDesk.Services.Interfaces.Network.IApiUrls;
using IEndpoint = HelpDesk.Services.Interfaces.Network.IEndpoint;

namespace HelpDesk
{
    public class Startup
    {
        private readonly Microsoft.Extensions.Configuration.IConfiguration _configuration;
        private readonly IHostingEnvironment _env;

        public Startup(Microsoft.Extensions.Configuration.IConfiguration configuration, IHostingEnvironment env)
        {
            _configuration = configuration;
            _env = env;
            StartupLogs.ConfigureSerilog(env);
        }

        /// <summary>
        /// True for both the hosted and the local on-demand environments; only the hosted one adds
        /// the stats middleware in Configure.
        /// </summary>
        private bool IsOnDemand => _env.IsOnDemand() || _env.IsLocalOnDemand();

        public void ConfigureServices(IServiceCollection services)
        {
            // Conventional MVC routing: the controllers build their redirects with UrlHelper.
            services.AddControllersWithViews(options => options.EnableEndpointRouting = false)
                .AddNewtonsoftJson(options => options.SerializerSettings.ContractResolver = new DefaultContractResolver());
            // The policy is registered by name only; Configure adds no CORS middleware, so the
            // policy applies only where code refers to it by that name.
            services.AddCors(options => options.AddPolicy("Allow-All-Origins",
                policy => policy.AllowAnyOrigin().AllowAnyHeader().AllowAnyMethod()));
            // Cookie authentication is the default scheme; requests that are not signed in go to
            // /auth/login, and forbidden ones go to the error controller's 403 page.
            services.AddAuthentication(AuthController.AuthScheme)
                .AddCookie(AuthController.AuthScheme, options =>
                {
                    options.LoginPath = "/auth/login";
                    options.AccessDeniedPath = "/" + ErrorController.Name + "/403";
                });
            services.AddAuthorization(options =>
            {
                // A plain [Authorize] is decided by GuestRequirement, through the handler
                // registered below. Guest-Disabled needs the UserData claim a signed-in user
                // carries. Admin-Available needs the Administrator role that
                // RefreshAuthorizationInfo writes.
                options.DefaultPolicy = new AuthorizationPolicyBuilder().AddRequirements(new GuestRequirement()).Build();
                options.AddPolicy("Guest-Disabled", policy => policy.RequireClaim(ClaimTypes.UserData));
                options.AddPolicy("Admin-Available", policy => policy.RequireRole("Administrator"));
            });
            services.AddScoped<IAuthorizationHandler, GuestAllowedAuthorizationHandler>();
            services.AddHttpContextAccessor();

            // One wrapper around the host configuration, used as the singleton IConfiguration and
            // to read infrastructure values during registration.
            var configuration = new ConfigurationDecorator(_configuration);
            services.AddSingleton<IConfiguration>(configuration);
            services.AddScoped<IHelpDeskInfrastructureConfig, HelpDeskInfrastructureConfig>();
            if (IsOnDemand)
            {
                // One portal for many accounts, each with its config in object storage.
                var infrastructure = new HelpDeskInfrastructureConfig(configuration);
                // Configs cached by account name for the life of the process and shared across
                // requests.
                services.AddSingleton<IConfigCache, InMemoryConfigCache>();
                services.AddSingleton<IObjectStorageClient>(provider => new ObjectStorageClient(provider.GetService<IConfiguration>()));
                // The repository is built from the account name provider, the storage client and
                // the cache, then wrapped in the monitoring decorator.
                services.AddSingleton<IConfigRepository>(provider => new ConfigRepositoryMonitoringDecorator(new OnDemandConfigRepository(
                    provider.GetService<IAccountNameProvider>(), provider.GetService<IObjectStorageClient>(), provider.GetService<IConfigCache>())));
                services.AddSingleton<IAccountNameProvider, OnDemandHostingValues>();
                // The parser is built with the HTTP context accessor and the configured custom
                // domain.
                services.AddSingleton(provider => new AccountNameParser(provider.GetService<IHttpContextAccessor>(), infrastructure.CustomDomain));
                // One StatsD client for the process, at the configured host and port.
                services.AddSingleton<IStatsd>(new Statsd(infrastructure.StatsDHostUrl, infrastructure.StatsDHostPort));
            }
            else
            {
                // On site there is a single config read through IConfiguration, wrapped in the
                // same monitoring decorator.
                services.AddSingleton<IConfigRepository>(provider => new ConfigRepositoryMonitoringDecorator(
                    new OnSiteConfigRepository(provider.GetService<IConfiguration>())));
                services.AddSingleton<IAccountNameProvider, OnSiteHostingValues>();
            }
            // Scoped, so Get() runs once per request and every consumer within that request
            // receives the same config object.
            services.AddScoped(provider => provider.GetService<IConfigRepository>().Get());
            // Both interfaces resolve to that same scoped instance, so the app and connection
            // views can't differ within a request.
            services.AddScoped<IHelpDeskAppConfig>(provider => provider.GetService<IHelpDeskConfig>());
            services.AddScoped<IHelpDeskConnectionConfig>(provider => provider.GetService<IHelpDeskConfig>());

            services.AddSingleton<IApiUrls, ApiUrls>();
            // The REST client is built per scope from that request's connection config.
            services.AddScoped<IEndpoint>(provider => new TpRestClient(provider.GetService<IHelpDeskConnectionConfig>()));
            services.AddScoped<IResponseHandlingEndpoint, ResponseHandlingEndpoint>();
            services.AddScoped<IResponseHandler, ResponseHandlers>();
            services.AddScoped<IRepository, Repository>();
            services.AddScoped<TpFileClient>();
            services.AddScoped<TpAttachmentClient>();
            // IAttachmentClient resolves to the scope's existing TpAttachmentClient rather than
            // creating a second one.
            services.AddScoped<IAttachmentClient>(provider => provider.GetService<TpAttachmentClient>());
            services.AddScoped<AttachmentsUrlReplacer>();
            services.AddSingleton<MergeConfigStrategy>();
            // One local file storage for the process, wrapped in a monitoring decorator.
            services.AddSingleton<IFileStorage>(new FileStorageMonitoringDecorator(new LocalFileStorage()));
            services.AddScoped<UserDataFilter>();
            // IUserData is whatever the request's UserDataFilter holds; the vote and permission
            // use cases read it.
            services.AddScoped(provider => provider.GetService<UserDataFilter>().UserData);
            // Scans the services assembly for classes marked with UseCaseAttribute and registers
            // each as itself with a scoped lifetime, so a new use case needs only the attribute.
            // The container then supplies its constructor dependencies, including other use cases.
            typeof(UseCaseAttribute).Assembly.GetTypes()
                .Where(type => type.GetCustomAttribute<UseCaseAttribute>() != null)
                .ToList()
                .ForEach(type => services.AddScoped(type));
        }

        public void Configure(IApplicationBuilder app)
        {
            // Monitoring, health, version and metrics are added before the error handlers and the
            // hosting middleware, so requests reach them first.
            app.MonitorResponse();
            app.UseHealthCheck();
            app.UseVersion();
            app.UseMetricServer();
            // An unhandled exception re-runs the pipeline at the error controller's 500 path; a
            // bare error status re-runs it at the path carrying the code, for example 404 goes to
            // that controller's 404 path.
            app.UseExceptionHandler("/" + ErrorController.Name + "/500");
            app.UseStatusCodePagesWithReExecute("/" + ErrorController.Name + "/{0}");
            // The error page answers GET, whatever the method of the request that failed.
            app.Use((context, next) =>
            {
                // These features are set only during re-execution, so ordinary requests keep their
                // method; otherwise a failed POST would reach the error route still as a POST.
                if (context.Features.Get<IExceptionHandlerFeature>() != null || context.Features.Get<IStatusCodeReExecuteFeature>() != null)
                {
                    context.Request.Method = HttpMethods.Get;
                }
                return next();
            });
            // On demand the hosting middleware runs before static files and authentication; the
            // stats middleware is skipped in the local on-demand environment.
            if (IsOnDemand)
            {
                if (_env.IsOnDemand())
                {
                    app.UseMiddleware<OnDemandStatsMiddleware>();
                }
                app.UseMiddleware<OnDemandHostingMiddleware>();
            }
            else
            {
                app.UseMiddleware<OnSiteHostingMiddleware>();
            }
            // Static files are served ahead of authentication and MVC, so serving them involves no
            // sign-in or authorization policy.
            app.UseStaticFiles();
            app.UseAuthentication();
            // Conventional route /{controller}/{action} with Main and Index as defaults, so / goes
            // to MainController.Index.
            app.UseMvc(routes => routes.MapRoute("default", "{controller=Main}/{action=Index}"));
        }
    }
}
