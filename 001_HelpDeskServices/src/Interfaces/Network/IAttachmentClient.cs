/*
 * Asynchronous attachment operations: uploading a file, downloading its content or thumbnail, and
 * deleting by id, which returns the HTTP status.
 */
using HelpDesk.Services.Dto;
using System.Net;
using System.Threading.Tasks;

namespace HelpDesk.Services.Interfaces.Network
{
    public interface IAttachmentClient
    {
        /// <summary>
        /// generalId is nullable and may be passed as null.
        /// </summary>
        Task<Attachment> PostAttachmentFile(AttachmentFile file, int? generalId);
        Task<AttachmentFile> GetAttachmentFile(Attachment attachment);
        Task<AttachmentFile> GetAttachmentThumbnail(Attachment attachment);
        Task<HttpStatusCode> DeleteAttachment(int attachmentId);
    }
}
