/*
 * Wraps another file storage and counts each download and upload in Prometheus counters labelled
 * by app and by success or failure. Results and exceptions pass through unchanged.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Interfaces;
using Prometheus;
using Monitoring = HelpDesk.Services.Implementation.Monitoring.Monitoring;

namespace HelpDesk.Services.Implementation.Monitoring
{
    public class FileStorageMonitoringDecorator : IFileStorage
    {
        /// <summary>
        /// Static, so all instances share one counter per operation.
        /// </summary>
        private static Counter _fileUploadStatus = Prometheus.Metrics.CreateCounter("file_upload", "File upload status", "app", "status");
        
        private static Counter _fileDownloadStatus = Prometheus.Metrics.CreateCounter("file_download", "File download status", "app", "status");
        
        private readonly IFileStorage _inner;

        public FileStorageMonitoringDecorator(IFileStorage inner)
        {
            _inner = inner;
        }
        
        public async Task<Dto.File> Download(string name)
        {
            try
            {
                // The success count is taken only after the inner call completes without throwing.
                var result = await _inner.Download(name);
                _fileDownloadStatus.Labels(Monitoring.AppName, Monitoring.SuccessStatus).Inc();
                return result;
            }
            catch
            {
                _fileDownloadStatus.Labels(Monitoring.AppName, Monitoring.FailureStatus).Inc();
                // Rethrows with the original stack trace after counting the failure.
                throw;
            }
        }

        public async Task Upload(Dto.File file)
        {
            try
            {
                await _inner.Upload(file);
                // Upload follows the same pattern as Download: count success after awaiting, or
                // count failure and rethrow.
                _fileUploadStatus.Labels(Monitoring.AppName, Monitoring.SuccessStatus).Inc();
            }
            catch
            {
                _fileUploadStatus.Labels(Monitoring.AppName, Monitoring.FailureStatus).Inc();
                throw;
            }
        }
    }
}
