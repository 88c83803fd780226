/*
 * Loads and saves the config, either for the current account or for a named one; Startup resolves
 * Get() once per request scope.
 */
namespace HelpDesk.Services.Interfaces
{
    public interface IConfigRepository
    {
        IHelpDeskConfig Get();
        IHelpDeskConfig Get(string accountName);
        void Save(IHelpDeskConfig config, string account = null);
    }
}
