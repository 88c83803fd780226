/*
 * Declares the URLs a client uses for authentication, password reset, feedback and batch saving,
 * plus two REST API versions that map a type parameter to a resource URL and name.
 */
namespace HelpDesk.Services.Interfaces
{
    public interface IApiUrls
	{
		string AuthenticationUrl { get; }
		string TpUserAuthenticationUrl { get; }
		string RequesterAuthenticationUrl { get; }

		IRestApi RestApiV1 { get; }
		IRestApi RestApiV2 { get; }

		string RequestForgotTokenUrl { get; }
		string ValidateForgotTokenUrl { get; }
		string ResetPasswordUrl { get; }
		string SendFeedbackUrl { get; }
		string BatchSaveUrl { get; }
	}

	public interface IRestApi
	{
		string ForResource<T>();
		string GetResourceName<T>();
	}
}
