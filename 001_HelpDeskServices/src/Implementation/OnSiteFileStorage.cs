/*
 * Stores and serves files on local disk inside a Data folder, which is resolved against the
 * process's current directory. Both Upload and Download pass the name through ResolvePath, which
 * rejects any name that resolves outside that folder. Upload replaces an existing file of the same
 * name.
 */
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;
using System;
using System.IO;
using System.Threading.Tasks;
using HelpDesk.Services.Extensions;
using File = HelpDesk.Services.Dto.File;

namespace HelpDesk.Services.Implementation
{
    public class OnSiteFileStorage : IFileStorage
    {
        public Task<File> Download(string name)
        {
            var content = System.IO.File.ReadAllBytes(ResolvePath(name));
            // With no dot in the name, LastIndexOf gives -1, so the whole name becomes the
            // extension.
            var extension = name.Substring(name.LastIndexOf(".") + 1);
            return Task.FromResult(new File()
            {
                Content = new MemoryStream(content),
                FileName = name,
                ContentType = "image/{0}".Fmt(extension)
            });
        }

        public async Task Upload(File file)
        {
            using (var stream = new FileStream(ResolvePath(file.FileName), FileMode.Create))
            {
                await stream.WriteAsync(file.Content.ToArray(), 0, (int)file.Content.Length);
            }
        }

        private static string ResolvePath(string name)
        {
            var baseDir = Path.GetFullPath("Data");
            var fullPath = Path.GetFullPath(Path.Combine(baseDir, name));
            // The appended separator stops a sibling folder from passing the check. For example,
            // /app/Data2/x fails the /app/Data/ prefix test.
            var prefix = baseDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(prefix, StringComparison.Ordinal))
            {
                throw new ArgumentException("File name must refer to a file inside the data folder.", nameof(name));
            }
            return fullPath;
        }
    }
}
