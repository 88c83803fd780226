/*
 * Binds the email address posted to the forgotten-password form, which must be present.
 */
using System.ComponentModel.DataAnnotations;

namespace HelpDesk.Models
{
    public class ForgotPasswordViewModel
    {
        [Required]
        public string Email { get; set; }
    }
}
