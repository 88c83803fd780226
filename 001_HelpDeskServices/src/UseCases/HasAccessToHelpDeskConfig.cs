/*
 * Reports whether a given token equals the auth token from the connection config, using exact,
 * case-sensitive string comparison.
 */
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.Implementation;
using HelpDesk.Services.Dto;
namespace HelpDesk.Services.UseCases
{
	[UseCase]
	public class HasAccessToHelpDeskConfig
	{
		private readonly IHelpDeskConnectionConfig _connectionConfig;

		public HasAccessToHelpDeskConfig(IHelpDeskConnectionConfig connectionConfig)
		{
			_connectionConfig = connectionConfig;
		}

		public virtual bool Apply(string token)
		{
			return token == _connectionConfig.TpAuthToken;
		}
	}
}
