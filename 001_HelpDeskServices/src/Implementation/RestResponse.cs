/*
 * Plain mutable carriers for an HTTP status code and the raw response body; the generic form also
 * carries the deserialized Data.
 */
using System.Net;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.Implementation
{
    public class RestResponse : IRestResponse
    {
        public HttpStatusCode StatusCode { get; set; }
        public string RawContent { get; set; }
    }

    public class RestResponse<T> : IRestResponse<T>
    {
        public T Data { get; set; }

        public HttpStatusCode StatusCode { get; set; }
        public string RawContent { get; set; }
    }
}
