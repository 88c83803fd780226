/*
 * Uploads a file as an attachment, optionally linked to a request id. Any input stream is first
 * buffered into a MemoryStream. The buffer is then sent to IAttachmentClient and disposed
 * afterwards.
 */
using System.IO;
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.UseCases {
	[UseCase]
	public class UploadAttachmentUseCase {
		private readonly IAttachmentClient _attachmentClient;

		public UploadAttachmentUseCase(IAttachmentClient attachmentClient) {
			_attachmentClient = attachmentClient;
		}

		public async Task<Attachment> UploadAttachment(string fileName, string contentType, Stream stream, int? requestId = null) {
			// A MemoryStream is used as it is. Any other stream is copied into a new MemoryStream
			// and then disposed.
			MemoryStream ms = stream as MemoryStream;
			if (ms == null) {
				using (stream) {
					ms = new MemoryStream();
					await stream.CopyToAsync(ms);
				}
			}
			// The buffer is disposed once the post completes, even when it is the caller's own
			// MemoryStream.
			using (ms) {
				AttachmentFile attachmentFile = new AttachmentFile {
					FileName = fileName,
					ContentType = contentType,
					Content = ms
				};
				return await _attachmentClient.PostAttachmentFile(attachmentFile, requestId);
			}
		}

	}
}
