/*
 * Registers an on-demand account: the supplied config's own auth token must give a working
 * connection, and only then is the config merged and saved under the account name.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.UseCases.Exceptions;

namespace HelpDesk.Services.UseCases
{
	[UseCase]
	public class RegisterOnDemandAccountUseCase
	{
		private readonly VerifyTokenUseCase _tokenUseCase;
		private readonly SaveHelpDeskConfigUseCase _saveHelpDeskConfig;
		
		public RegisterOnDemandAccountUseCase(VerifyTokenUseCase tokenUseCase, SaveHelpDeskConfigUseCase saveHelpDeskConfig)
		{
			_tokenUseCase = tokenUseCase;
			_saveHelpDeskConfig = saveHelpDeskConfig;
		}

		public async Task Register(string account, InMemoryConfig config)
		{
			var valid = await _tokenUseCase.HasTpConnection(config, config.TpAuthToken);
			// A failed check throws before anything is written, so the config is never saved for
			// that account.
			if (!valid)
				throw new ApiUnauthorizedException(config);			
			
			_saveHelpDeskConfig.Save(config, account);
		}
	}
}
