namespace HelpDesk.Services.Interfaces
{
    /// <summary>
    /// Flat settings lookup over the host's configuration.
    /// </summary>
    public interface IConfiguration
    {
        string Get(string key);
        bool GetBoolean(string key, bool defaultValue);
        int GetNumber(string key, int defaultValue);
        Microsoft.Extensions.Configuration.IConfiguration GetSection(string key);
    }
}
