/*
 * Fetches a logo by passing the file name straight to the file storage's Download and returning
 * that task without awaiting it. No checks are made on the name here.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class GetLogoUseCase
    {
        private readonly IFileStorage _fileStorage;

        public GetLogoUseCase(IFileStorage fileStorage)
        {
            _fileStorage = fileStorage;
        }

        public Task<File> GetLogo(string fileName)
        {
            return _fileStorage.Download(fileName);
        }
    }
}
