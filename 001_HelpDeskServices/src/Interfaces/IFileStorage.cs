/*
 * Stores whole files by name and fetches them back.
 */
using System.Threading.Tasks;

namespace HelpDesk.Services.Interfaces
{
    public interface IFileStorage
    {
        Task<Dto.File> Download(string name);
        Task Upload(Dto.File file);
    }
}
