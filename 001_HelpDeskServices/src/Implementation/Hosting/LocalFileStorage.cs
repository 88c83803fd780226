/*
 * Stores and reads files under a "data" folder resolved from the current working directory, and
 * refuses names whose full path falls outside that folder.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.Implementation.Hosting
{
    public class LocalFileStorage : IFileStorage
    {
        public virtual Task<Dto.File> Download(string name)
        {
            byte[] image = System.IO.File.ReadAllBytes(GetPathInDataFolder(name));
            // The text after the last dot becomes the image subtype: for "logo.png" that is "png",
            // and a name with no dot uses the whole name.
            string extension = name.Substring(name.LastIndexOf(".") + 1);
            var content = new MemoryStream(image);
            return Task.FromResult(new Dto.File{ Content = content, FileName = name, ContentType = "image/{0}".Fmt(extension)});
        }

        public virtual async Task Upload(Dto.File file)
        {
            // FileMode.Create overwrites any existing file of the same name.
            using(var fileStream = new FileStream(GetPathInDataFolder(file.FileName), FileMode.Create))
            {
                await fileStream.WriteAsync(file.Content.ToArray(), 0, (int)file.Content.Length);
            }
        }

        private static string GetPathInDataFolder(string name)
        {
            var baseFolder = Path.GetFullPath("data");
            var fullPath = Path.GetFullPath(Path.Combine(baseFolder, name));
            var basePrefix = baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString())
                ? baseFolder
                : baseFolder + Path.DirectorySeparatorChar;
            // Combining and then normalising means "../x" resolves above the folder and is
            // rejected. The trailing separator keeps a sibling folder such as "data2" from passing
            // the prefix check.
            if (!fullPath.StartsWith(basePrefix, StringComparison.Ordinal))
            {
                throw new ArgumentException("File name must refer to a file inside the data folder.", nameof(name));
            }
            return fullPath;
        }
    }
}
