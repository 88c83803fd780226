/*
 * Joins the app and connection settings; Startup serves both from one scoped instance.
 */
namespace HelpDesk.Services.Interfaces
{
    public interface IHelpDeskConfig : IHelpDeskAppConfig, IHelpDeskConnectionConfig
    {
    }
}
