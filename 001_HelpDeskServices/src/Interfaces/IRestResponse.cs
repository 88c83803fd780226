/*
 * An HTTP reply as a status code plus raw body text; the covariant generic form adds typed Data.
 */
using System.Net;

namespace HelpDesk.Services.Interfaces
{
    public interface IRestResponse
    {
        HttpStatusCode StatusCode { get; }
        string RawContent { get; }
    }

    public interface IRestResponse<out TData> : IRestResponse
    {
        TData Data { get; }
    }
}
