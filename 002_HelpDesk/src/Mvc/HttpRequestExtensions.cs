/*
 * Treats a request as AJAX only when some X-Requested-With header value equals XMLHttpRequest with
 * exact case. A missing header means the request is not AJAX.
 */
using System.Linq;
using Microsoft.AspNetCore.Http;

namespace HelpDesk.Mvc
{
    public static class HttpRequestExtensions
    {
        public static bool IsAjaxRequest(this HttpRequest request)
        {
            var xHeader = default(Microsoft.Extensions.Primitives.StringValues);
            return request.Headers.TryGetValue("X-Requested-With", out xHeader) 
                && xHeader.Any(x => x == "XMLHttpRequest");
        }
    }
}
