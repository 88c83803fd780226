/*
 * Sends user feedback by posting it to the feedback URL from IApiUrls, after setting the sender
 * address to a fixed guest address for guests and to the user's email otherwise.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.Interfaces.Network;
using IApiUrls = HelpDesk.Services.Interfaces.Network.IApiUrls;
using IEndpoint = HelpDesk.Services.Interfaces.Network.IEndpoint;

namespace HelpDesk.Services.UseCases
{
	[UseCase]
	public class SendFeedbackUseCase
	{
		private readonly IEndpoint _endpoint;
		private readonly IApiUrls _apiUrls;
		private readonly IUserData _userData;

		public SendFeedbackUseCase(IEndpoint endpoint, IApiUrls apiUrls, IUserData userData)
		{
			_endpoint = endpoint;
			_apiUrls = apiUrls;
			_userData = userData;
		}

		public async Task Send(Feedback feedback)
		{
			// Any FromEmail set by the caller is overwritten here.
			feedback.FromEmail = _userData.IsGuest ? "guest@feedback.example" : _userData.Email;
			await _endpoint.Post<object>(_apiUrls.SendFeedbackUrl, feedback);
		}
	}
}
