using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.Interfaces.Network
{
    /// <summary>
    /// The client can pull any URLs it need from static storage.
    /// The interface is aimed to introduce ability to change information
    /// Associated with backend URLs without client redeployment.
    /// </summary>
    public interface IApiUrls
    {
        /// <summary>
        /// Generic authentication URLs.
        /// </summary>
        string AuthenticationUrl { get; }

        /// <summary>
        /// User authentication URLs.
        /// </summary>
        string TpUserAuthenticationUrl { get; }

        /// <summary>
        /// Requester authentication URLs.
        /// </summary>
        string RequesterAuthenticationUrl { get; }

        /// <summary>
        /// APIv1 REST URLs.
        /// </summary>
        IRestApi RestApiV1 { get; }

        /// <summary>
        /// APIv2 REST URLs.
        /// </summary>
        IRestApi RestApiV2 { get; }

        /// <summary>
        /// Password reset and feedback addresses, read from the same storage as the other URLs.
        /// </summary>
        string RequestForgotTokenUrl { get; }
        string ValidateForgotTokenUrl { get; }
        string ResetPasswordUrl { get; }
        string SendFeedbackUrl { get; }
        /// <summary>
        /// Address for saving several entities in one call.
        /// </summary>
        string BatchSaveUrl { get; }

        /// <summary>
        /// Address of the full-text search command.
        /// </summary>
        string SearchPluginUrl { get; }
    }
}
