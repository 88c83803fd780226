/*
 * An uploaded file whose content is any Stream; ToMemoryStream copies such a stream into memory.
 */
using System.IO;

namespace HelpDesk.Services.Dto
{
    public class FormFile
    {
        public string FileName { get; set; }
        public string ContentType { get; set; }
        public Stream Content { get; set; }
    }
}
