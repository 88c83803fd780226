/*
 * Always reports the fixed account name "local", so account-keyed lookups use that name.
 */
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Implementation.Hosting;

namespace HelpDesk.Services.Implementation
{
    public class OnSiteHostingValues : IAccountNameProvider
    {
        public string AccountName => "local";
    }
}
