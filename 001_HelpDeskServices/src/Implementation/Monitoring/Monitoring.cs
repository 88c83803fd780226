/*
 * Counts configuration saves by outcome while passing reads straight to the wrapped repository.
 * Also defines the shared app name and status labels used by the monitoring counters.
 */
using HelpDesk.Services.Interfaces;
using Prometheus;

namespace HelpDesk.Services.Implementation.Monitoring
{
    public class ConfigRepositoryMonitoringDecorator : IConfigRepository
    {
        /// <summary>
        /// Unlike the file counters, this one is an instance field created per decorator.
        /// </summary>
        private readonly Counter _configSaveStatus = Metrics.CreateCounter("config_save", "Status of configuration save", "app", "status");
        
        private readonly IConfigRepository _inner;

        public ConfigRepositoryMonitoringDecorator(IConfigRepository inner)
        {
            _inner = inner;
        }
        
        public IHelpDeskConfig Get()
        {
            return _inner.Get();
        }

        public IHelpDeskConfig Get(string accountName)
        {
            return _inner.Get(accountName);
        }

        public void Save(IHelpDeskConfig config, string account = null)
        {
            try
            {
                // Only Save is measured: a failure is counted and the exception rethrown.
                _inner.Save(config, account);
                _configSaveStatus.Labels(Monitoring.AppName, Monitoring.SuccessStatus).Inc();
            }
            catch
            {
                _configSaveStatus.Labels(Monitoring.AppName, Monitoring.FailureStatus).Inc();
                throw;
            }
        }
    }

    public static class Monitoring
    {
        /// <summary>
        /// Values for the "app" and "status" labels.
        /// </summary>
        public const string AppName = "ServiceDesk";
        public const string SuccessStatus = "success";
        public const string FailureStatus = "failure";
    }
}
