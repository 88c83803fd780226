/*
 * Checks access to a request by fetching it by id through GetRequestsUseCase and reporting whether
 * a request came back.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using RestSharp;
using HelpDesk.Services.UseCases.Exceptions;

namespace HelpDesk.Services.UseCases
{
	[UseCase]
	public class HasAccessToRequestUseCase
	{
		private readonly GetRequestsUseCase _getRequestsUseCase;
		
		public HasAccessToRequestUseCase(GetRequestsUseCase getRequestsUseCase)
		{
			_getRequestsUseCase = getRequestsUseCase;
		}

		public async Task<bool> Apply(int requestId)
		{
			var request = await _getRequestsUseCase.GetById(requestId, "{id}");
			// A non-null request is taken as access; nothing else about it is checked.
			return request != null;
		}
	}
}
