/*
 * A file held fully in memory with its name and content type; AttachmentFile has the same shape as
 * a separate type.
 */
using System.IO;

namespace HelpDesk.Services.Dto
{
    public class File
    {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public MemoryStream Content { get; set; }
    }

    public class AttachmentFile : File
    {
    }
}
