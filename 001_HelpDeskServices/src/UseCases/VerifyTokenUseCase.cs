/*
 * Checks whether a token can authenticate against the configured remote URL.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.Interfaces.Network;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Implementation;
using IApiUrls = HelpDesk.Services.Interfaces.Network.IApiUrls;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class VerifyTokenUseCase
    {
        private readonly IApiUrls _apiUrls;

        public VerifyTokenUseCase(IApiUrls apiUrls)
        {
            _apiUrls = apiUrls;
        }
        /// <summary>
        /// Virtual, so it can be overridden.
        /// </summary>
        public virtual async Task<bool> HasTpConnection(IHelpDeskConfig config, string token)
        {
            // A new client is built for each call from the given token and config.TpUrl.
            var client = new TpRestClient(token, config.TpUrl);
            var response = await client.MakeAuthRequest(_apiUrls.AuthenticationUrl);

            // The result is true only for a successful status code, and other statuses give false.
            return response.StatusCode.IsSuccessful();
        }
    }
}
