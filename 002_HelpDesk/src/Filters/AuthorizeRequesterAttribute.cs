/*
 * Authorization attribute that also serves as filter metadata and takes the app config; its
 * anonymous check ignores the context and returns only the config's guest flag.
 */
using HelpDesk.Services.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc.Filters;

namespace HelpDesk.Filters
{
    public class AuthorizeRequesterAttribute: AuthorizeAttribute, IFilterMetadata
    {
        readonly IHelpDeskAppConfig _appConfig;

        public AuthorizeRequesterAttribute(IHelpDeskAppConfig appConfig)
        {
            _appConfig = appConfig;
        }

        protected bool HasAllowAnonymous(object context)
        {
            return _appConfig.IsGuestAllowed;
        }
    }
}
