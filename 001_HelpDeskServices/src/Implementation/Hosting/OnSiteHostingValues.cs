/*
 * Supplies the fixed account name "local" for single-site hosting.
 */
namespace HelpDesk.Services.Implementation.Hosting
{
    public class OnSiteHostingValues : IAccountNameProvider
    {
        public string AccountName => "local";
    }
}
