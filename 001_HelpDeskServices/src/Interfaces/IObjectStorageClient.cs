/*
 * Object storage organised by container. It lists and creates containers, uploads and downloads
 * files, and stores and reads typed data under a file name, with an optional path inside the
 * container. Startup registers it only for on-demand hosting.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using HelpDesk.Services.Implementation.ObjectStorage;

namespace HelpDesk.Services.Interfaces
{
    public interface IObjectStorageClient
    {
        Task<IEnumerable<Container>> GetContainers();
        Task<Container> CreateContainer(string name);
        Task UploadFile(string containerName, Dto.File file, string path = null);
        Task<Dto.File> DownloadFile(string containerName, string fileName, string path = null);
        Task UploadData<T>(string containerName, T data, string fileName, string path = null) where T : new();
        Task<T> GetData<T>(string containerName, string fileName, string path = null) where T : new();
    }
}
