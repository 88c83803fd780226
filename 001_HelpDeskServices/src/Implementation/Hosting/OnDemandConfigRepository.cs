/*
 * Loads and saves per-account configuration in object storage, with a cache in front; each account
 * has one container holding a config.json blob. Get reads the cache, falls back to storage and
 * caches only non-null results. Save makes sure the container exists, uploads, then refreshes the
 * cache. All storage calls block on their tasks.
 */
using System;
using System.Linq;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Implementation.ObjectStorage;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.Implementation.Hosting
{
    public class OnDemandConfigRepository : IConfigRepository
    {
        private const string ConfigFileName = "config.json";
        private readonly IAccountNameProvider _accountNameProvider;
        private readonly IObjectStorageClient _objectStorageClient;
        private readonly IConfigCache _configCache;

        public OnDemandConfigRepository(IAccountNameProvider accountNameProvider,
                                        IObjectStorageClient objectStorageClient,
                                        IConfigCache configCache)
        {
            _accountNameProvider = accountNameProvider;
            _objectStorageClient = objectStorageClient;
            _configCache = configCache;
        }

        public IHelpDeskConfig Get()
        {
            return Get(null);
        }

        public IHelpDeskConfig Get(string accountName = null)
        {
            // Only the provider's name is lowercased; a name passed in is used as given. A blank
            // result returns null without touching the cache or storage.
            accountName = accountName ?? _accountNameProvider.AccountName?.ToLower();
            if (string.IsNullOrWhiteSpace(accountName))
            {
                return null;
            }
            var config = _configCache.Get(accountName);
            if (config == null)
            {
                config = _objectStorageClient.GetData<InMemoryConfig>(accountName, ConfigFileName).GetAwaiter().GetResult();
                // A missing config is not cached, so later calls query storage again.
                if (config != null)
                {
                    _configCache.Set(accountName, config);
                }
            }
            return config;
        }

        public void Save(IHelpDeskConfig config, string account = null)
        {
            var accountName = account ?? _accountNameProvider.AccountName?.ToLower();
            if (string.IsNullOrWhiteSpace(accountName))
            {
                throw new Exception("Unable to retrieve account name. Cannot save account settings");
            }
            // The container lookup ignores case, and a container is created only when no name
            // matches.
            if (!_objectStorageClient.GetContainers().GetAwaiter().GetResult().Any(c => c.Name.Equals(accountName, StringComparison.OrdinalIgnoreCase)))
            {
                _objectStorageClient.CreateContainer(accountName).GetAwaiter().GetResult();
            }
            // The cast throws InvalidCastException unless the config is an InMemoryConfig.
            _objectStorageClient.UploadData(accountName, (InMemoryConfig)config, ConfigFileName).GetAwaiter().GetResult();
            _configCache.Set(accountName, config);
        }
    }
}
