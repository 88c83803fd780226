using System.Collections.Concurrent;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.Implementation
{
    /// <summary>
    /// The accounts' configs, kept in memory for the life of the process.
    /// </summary>
    public class InMemoryConfigCache : IConfigCache
    {
        private readonly ConcurrentDictionary<string, IHelpDeskConfig> _configs = new ConcurrentDictionary<string, IHelpDeskConfig>();

        public IHelpDeskConfig Get(string accountName)
        {
            return _configs.TryGetValue(accountName, out var config) ? config : null;
        }

        public void Set(string accountName, IHelpDeskConfig config)
        {
            _configs[accountName] = config;
        }
    }
}
