/*
 * Supplies the account name from the current HTTP context's Items, not from its headers.
 */
using Microsoft.AspNetCore.Http;

namespace HelpDesk.Services.Implementation.Hosting
{
    public class OnDemandHostingValues : IAccountNameProvider
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        
        public const string TpAccountNameHeader = "X-Tp-Account";

        public OnDemandHostingValues(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor;
        }

        public string AccountName
        {
            get
            {
                HttpContext httpContext = _httpContextAccessor.HttpContext;
                // Reads the entry keyed by the header name, and returns null when no such entry is
                // set.
                return httpContext.Items[TpAccountNameHeader]?.ToString();
            }
        }
    }
}
