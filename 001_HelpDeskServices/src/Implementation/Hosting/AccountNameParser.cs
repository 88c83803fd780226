/*
 * Finds the account name for the current HTTP request. An explicit account header is used first;
 * otherwise the name is the host label just before the configured domain.
 */
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;

namespace HelpDesk.Services.Implementation.Hosting
{
    public class AccountNameParser
    {
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly Regex _accountNameRegex;

        public AccountNameParser(IHttpContextAccessor httpContextAccessor, string customDomain)
        {
            _httpContextAccessor = httpContextAccessor;
            // A blank domain falls back to the default, and dots in the domain are escaped so they
            // match only literal dots.
            var domain = string.IsNullOrWhiteSpace(customDomain) ? "helpdesk.example" : customDomain;
            _accountNameRegex =
                new Regex($@"(?<account>[a-zA-Z0-9]{{1,255}})\.{domain.Replace(".", @"\.")}", RegexOptions.Compiled | RegexOptions.CultureInvariant | RegexOptions.ExplicitCapture | RegexOptions.IgnoreCase);
        }

        public string GetAccountName()
        {
            HttpRequest request = _httpContextAccessor.HttpContext.Request;

            if (request.Headers.ContainsKey(OnDemandHostingValues.TpAccountNameHeader))
            {
                return request.Headers[OnDemandHostingValues.TpAccountNameHeader];
            }
            
            if (request.Host.HasValue)
            {
                // The pattern is not anchored, so a port suffix still matches:
                // "acme.helpdesk.example:5000" gives "acme".
                var match = _accountNameRegex.Match(request.Host.Value);
                if (match.Success)
                {
                    return match.Groups["account"].Value;
                }
            }

            // Null when neither the header nor a matching host is present.
            return null;
        }
    }
}
