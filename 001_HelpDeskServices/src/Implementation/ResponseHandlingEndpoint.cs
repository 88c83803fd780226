/*
 * Wraps an IEndpoint so that each GET, POST and DELETE response is passed to an IResponseHandler
 * before it is returned to the caller. Each public method hands its request-and-handle lambda to
 * Execute. Execute turns any WebException raised by the request or by the handler into an
 * ApiUnavailableException built from the app config.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.Interfaces.Network;
using HelpDesk.Services.UseCases.ErrorHandling;
using HelpDesk.Services.UseCases.Exceptions;
using IEndpoint = HelpDesk.Services.Interfaces.Network.IEndpoint;

namespace HelpDesk.Services.Implementation
{
    public class ResponseHandlingEndpoint : IResponseHandlingEndpoint
    {
        private readonly IEndpoint _endpoint;
        private readonly IResponseHandler _responseHandler;
        private readonly IHelpDeskAppConfig _appConfig;

        public ResponseHandlingEndpoint(
            IEndpoint endpoint,
            IResponseHandler responseHandler,
            IHelpDeskAppConfig appConfig
        ) {
            _endpoint = endpoint;
            _responseHandler = responseHandler;
            _appConfig = appConfig;
        }

        public async Task<IRestResponse<T>> Get<T>(string url, QueryParameters parameters = null) where T : new() {
            return await Execute(async () => {
                IRestResponse<T> response = await _endpoint.Get<T>(url, parameters);
                // The handler runs before the response is returned, so the caller only receives
                // responses the handler did not throw on; its non-web exceptions pass through
                // unchanged.
                _responseHandler.Handle(response);

                return response;
            });
        }

        public async Task<IRestResponse<T>> Post<T>(string url, object data = null) where T : new() {
            return await Execute(async () => {
                IRestResponse<T> response = await _endpoint.Post<T>(url, data);
                _responseHandler.Handle(response);

                return response;
            });
        }

        /// <summary>
        /// The viaPost flag is passed to the endpoint unchanged; this class does not decide how the
        /// delete is sent.
        /// </summary>
        public async Task<IRestResponse> Delete(string url, object data = null, bool viaPost = false) {
            return await Execute(async () => {
                IRestResponse response = await _endpoint.Delete(url, data, viaPost);
                _responseHandler.Handle(response);

                return response;
            });
        }

        /// <summary>
        /// The awaited call inside the try makes asynchronous faults surface here, so they can be
        /// caught; returning the task without awaiting would let a WebException escape this catch.
        /// </summary>
        private async Task<T> Execute<T>(Func<Task<T>> action) {
            try {
                return await action();
            }
            catch (WebException e) {
                // The original WebException is passed in, so its details stay reachable from the
                // new exception.
                throw new ApiUnavailableException(_appConfig, e);
            }
        }
    }
}
