/*
 * Supplies a read-only URL and authentication token string for a remote service.
 */
namespace HelpDesk.Services.Interfaces
{
    public interface IHelpDeskConnectionConfig
    {
        string TpUrl { get; }
        string TpAuthToken { get; }
    }
}
