/*
 * Turns an activation link's token, date and valid values into the matching requester.
 * RequesterActivationHelper checks the three values and extracts an email from the token, and
 * GetRequestersUseCase looks that email up.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Implementation;

namespace HelpDesk.Services.UseCases
{
	[UseCase]
	public class GetRequesterActivationDataUseCase
	{
		private readonly GetRequestersUseCase _getRequestersUseCase;

		public GetRequesterActivationDataUseCase(
			GetRequestersUseCase getRequestersUseCase)
		{
			_getRequestersUseCase = getRequestersUseCase;
		}

		public async Task<Requester> Get(string token, string date, string valid)
		{
			var helper = new RequesterActivationHelper();
			// Failed validation returns null before any lookup runs.
			if (!helper.ValidateParameters(token, date, valid))
				return null;
			var requesterEmail = helper.GetRequesterEmail(token);
			return await _getRequestersUseCase.GetByEmail(requesterEmail);
		}
	}
}
