/*
 * Hosting settings: asset location and hash, custom domain, and a StatsD host and port.
 */
namespace HelpDesk.Services.Interfaces
{
    public interface IHelpDeskInfrastructureConfig
    {
        /// <summary>
        /// ApplicationRoot is the only settable member here.
        /// </summary>
        string ApplicationRoot { get; set; }
        string AssetsUrl { get; }
        string AssetsHash { get; }
        string CustomDomain { get; }
        string StatsDHostUrl { get; }
        int StatsDHostPort { get; }
    }
}
