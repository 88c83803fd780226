/*
 * Loads and saves a per-account configuration, stored as "config.json" in an object storage
 * container named after the account, with a cache in front. Reads check the cache first and fall
 * back to storage. Writes make sure the container exists, upload the file and then refresh the
 * cache. Every storage call blocks on its task.
 */
using HelpDesk.Services.Dto;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Implementation.Hosting;
using HelpDesk.Services.Implementation.ObjectStorage;
using HelpDesk.Services.Interfaces;
using Microsoft.AspNetCore.Http;
using System;
using System.Linq;

namespace HelpDesk.Services.Implementation
{
    public class OnDemandConfigRepository : IConfigRepository
    {
        private const string ConfigFileName = "config.json";
        private readonly IAccountNameProvider _accountNameProvider;
        private readonly IObjectStorageClient _objectStorageClient;
        private readonly IConfigCache _configCache;

        public OnDemandConfigRepository(IAccountNameProvider accountNameProvider, IObjectStorageClient objectStorageClient, IConfigCache configCache)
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
            // Only the provider's name is lower-cased; an explicit accountName is used as given.
            accountName = accountName ?? _accountNameProvider.AccountName?.ToLower();
            if (string.IsNullOrWhiteSpace(accountName))
            {
                // When there is no account name, the method returns null instead of raising an
                // error.
                return null;
            }

            var config = _configCache.Get(accountName);
            if (config == null)
            {
                config = _objectStorageClient.GetData<InMemoryConfig>(accountName, ConfigFileName)
                                 .GetAwaiter()
                                 .GetResult();
                // A null result is not cached, so storage is queried again on every later call for
                // that account.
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

            // Container names are compared case-insensitively, and a container is created only
            // when none of them matches.
            if (!_objectStorageClient.GetContainers().GetAwaiter().GetResult().Any(c => c.Name.Equals(accountName, StringComparison.OrdinalIgnoreCase)))
            {
                _objectStorageClient.CreateContainer(accountName).GetAwaiter().GetResult();
            }

            // config must be an InMemoryConfig or the cast throws; the cache is set only after the
            // upload returns, so a failed upload leaves the cache as it was.
            _objectStorageClient.UploadData(accountName, (InMemoryConfig)config, ConfigFileName).GetAwaiter().GetResult();
            _configCache.Set(accountName, config);
        }
    }
}
