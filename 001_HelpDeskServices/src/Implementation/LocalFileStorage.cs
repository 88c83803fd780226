/*
 * Stores and reads files under a "data" folder resolved against the current directory, and every
 * name passes through ResolvePath before the disk is touched.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.Implementation
{
    public class LocalFileStorage : IFileStorage
    {
        public virtual Task<HelpDesk.Services.Dto.File> Download(string name)
        {

            var contents = System.IO.File.ReadAllBytes(ResolvePath(name));

            // The text after the last dot becomes the image subtype, so "logo.png" gives
            // "image/png"; for a name with no dot, LastIndexOf returns -1 and the whole name is
            // used.
            var extension = name.Substring(name.LastIndexOf(".") + 1);
            var file = new HelpDesk.Services.Dto.File
            {
                Content = new MemoryStream(contents),
                FileName = name,
                ContentType = "image/{0}".Fmt(extension)
            };
            return Task.FromResult(file);

        }

        public virtual async Task Upload(HelpDesk.Services.Dto.File file)
        {
            // FileMode.Create overwrites any existing file with the same name.
            using (var newFile = new FileStream(ResolvePath(file.FileName), FileMode.Create))
            {
                await newFile.WriteAsync(file.Content.ToArray(), 0, (int)file.Content.Length);
            }
        }

        private static string ResolvePath(string name)
        {
            var baseFolder = Path.GetFullPath("data");
            var fullPath = Path.GetFullPath(Path.Combine(baseFolder, name));
            // The trailing separator keeps a sibling such as "data2", or the folder itself, from
            // matching; names with ".." or rooted names resolve outside the folder and are
            // rejected.
            var prefix = baseFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(prefix, StringComparison.Ordinal))
            {
                throw new ArgumentException("File name must refer to a file inside the data folder.", nameof(name));
            }
            return fullPath;
        }
    }
}
