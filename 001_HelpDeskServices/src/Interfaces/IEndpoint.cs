/*
 * Abstracts typed HTTP-style calls; Delete can be sent as a POST when viaPost is set, and a
 * response-handling variant extends the Network endpoint with a typed Post.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Dto;

namespace HelpDesk.Services.Interfaces
{
	public interface IEndpoint
	{
		Task<IRestResponse<T>> Get<T>(string url, QueryParameters parameters = null) where T : new();
		Task<IRestResponse<T>> Post<T>(string url, object data = null) where T : new();
		Task<IRestResponse> Delete(string url, object data = null, bool viaPost = false);
	}

	public interface IResponseHandlingEndpoint : Network.IEndpoint
	{
		Task<IRestResponse<T>> Post<T>(string url, object data = null) where T : new();
	}
}
