/*
 * The reply to an editor upload: Uploaded as a number, the Url of the stored file, or an Error
 * carrying its message.
 */
namespace HelpDesk.Services.Dto
{
    public class CkEditorUploadResult
    {
        public int Uploaded { get; set; }
        public string Url { get; set; }
        public Error Error { get; set; }
    }

    public class Error
    {
        public string Message { get; set; }
    }
}
