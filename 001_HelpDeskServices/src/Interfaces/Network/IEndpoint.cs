using HelpDesk.Services.Dto;
using System.Threading.Tasks;

namespace HelpDesk.Services.Interfaces.Network
{
    /// <summary>
    /// Network-specific abstract over "urls" and other http-related stuff and entities.
    /// </summary>
    public interface IEndpoint
    {
        /// <summary>
        /// Use HTTP Get to obtain a resource at a given URL.
        /// </summary>
        /// <typeparam name="T">Type of expected returned data.</typeparam>
        /// <param name="url">URL to request.</param>
        /// <param name="parameters">Optional Get parameters.</param>
        /// <returns>Returns the T object representing</returns>
        Task<IRestResponse<T>> Get<T>(string url, QueryParameters parameters = null)
            where T : new();
  
        /// <summary>
        /// Use HTTP Post to obtain a resource from a given URL.
        /// </summary>
        /// <typeparam name="T">Type of expected returned data</typeparam>
        /// <param name="url">URL to request.</param>
        /// <param name="data">Data to send to the server.</param>
        /// <returns>Returns the T object.</returns>
        Task<IRestResponse<T>> Post<T>(string url, object data = null)
            where T : new();

        /// <summary>
        /// With viaPost set, the delete is sent as a POST request; data is an optional request
        /// body.
        /// </summary>
        Task<IRestResponse> Delete(string url, object data = null, bool viaPost = false);
    }
}
