/*
 * Accepts responses whose status code IsSuccessful and does nothing with them, so the call goes on
 * normally.
 */
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases.ErrorHandling
{
    internal class SuccessResponseHandler : IResponseHandler
    {
        public bool CanHandle(IRestResponse response)
        {
            return response.StatusCode.IsSuccessful();
        }

        /// <summary>
        /// The empty body is the point: a matched success response passes through without throwing.
        /// </summary>
        public void Handle(IRestResponse response)
        {
        }
    }
}
