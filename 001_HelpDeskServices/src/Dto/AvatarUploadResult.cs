/*
 * The reply to an avatar upload, which tells only whether it succeeded.
 */
namespace HelpDesk.Services.Dto
{
    public class AvatarUploadResult
    {
        public bool Success { get; set; }
    }
}
