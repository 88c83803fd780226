/*
 * Sends each REST response to the first matching handler in a fixed list. Successes pass silently.
 * A 401 throws an unauthorized exception, and HTML bodies are logged and thrown as errors. The
 * remaining handlers cover empty bodies, presentational errors and any other error. It logs which
 * handler was chosen.
 */
using System;
using System.Linq;
using HelpDesk.Services.Interfaces;
using Microsoft.Extensions.Logging;

namespace HelpDesk.Services.UseCases.ErrorHandling
{
    public class ResponseHandlers : IResponseHandler
    {
        private readonly IHelpDeskAppConfig _appConfig;
        private readonly ILogger _logger;

        public ResponseHandlers(IHelpDeskAppConfig appConfig, ILoggerFactory loggerFactory)
        {
            _appConfig = appConfig;
            _logger = loggerFactory.CreateLogger<IResponseHandler>();
        }

        /// <summary>
        /// Order decides priority because the first handler to match wins. SuccessResponseHandler
        /// comes first so a 2xx response is never taken for an error, even with an HTML body, and
        /// AnyErrorResponseHandler is last.
        /// </summary>
        private static readonly Func<IHelpDeskAppConfig, ILogger, IResponseHandler>[] HandlerCreators =
        {
            (config, logger) => new SuccessResponseHandler(), 
            (config, logger) => new UnauthorizedResponseHandler(config), 
            (config, logger) => new UnexpectedHtmlResponseHandler(logger), 
            (config, logger) => new EmptyBodyErrorResponseHandler(), 
            (config, logger) => new PresentationalExceptionHandler(),
            (config, logger) => new AnyErrorResponseHandler()
        };

        public bool CanHandle(IRestResponse response)
        {
            // This dispatcher accepts every response. The choosing happens inside Handle.
            return true;
        }

        public void Handle(IRestResponse response)
        {
            var handler = HandlerCreators
                .Select(create => create(_appConfig, _logger))
                .First(h => h.CanHandle(response));
            
            _logger.LogInformation($"Handled by {handler.GetType().Name}");
            handler.Handle(response);
        }
    }
}
