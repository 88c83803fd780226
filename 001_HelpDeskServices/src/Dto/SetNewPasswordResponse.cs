/*
 * The reply to setting a new password, which carries only an Email.
 */
namespace HelpDesk.Services.Dto
{
    public class SetNewPasswordResponse
    {
        public string Email { get; set; }
    }
}
