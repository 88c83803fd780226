/*
 * Supplies the relative endpoint paths the services call: login and validation for two user kinds,
 * the forgot-password and reset flow, feedback, batched commands and search. It also builds the
 * REST API entry points for versions V1 and V2.
 */
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.Implementation
{
    public class ApiUrls : IApiUrls
    {
        public string AuthenticationUrl => "api/v1/authentication";
        public string TpUserAuthenticationUrl => "api/login/validate";
        public string RequesterAuthenticationUrl => "api/login/ValidateRequester";
        /// <summary>
        /// Each read of this property or RestApiV2 builds a new RestApi, so callers should not
        /// expect the same instance back twice.
        /// </summary>
        public IRestApi RestApiV1 => new RestApi(RestApiVersion.V1);
        public IRestApi RestApiV2 => new RestApi(RestApiVersion.V2);
        public string RequestForgotTokenUrl => "api/login/requesterForgot";
        public string ValidateForgotTokenUrl => "api/login/validateForgotToken";
        public string ResetPasswordUrl => "api/login/resetPassword";
        public string SendFeedbackUrl => "PageServices/ActionsService.asmx/SendFeedbackFromUser";
        public string BatchSaveUrl => "api/commands/v1/executeMany";
        public string SearchPluginUrl => "api/searchPlugin/v1/search";
    }
}
