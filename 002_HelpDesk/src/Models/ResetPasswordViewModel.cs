/*
 * The password reset form: a Guid token and the new password, which is required.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace HelpDesk.Models
{
    public class ResetPasswordViewModel
    {
        public Guid Token { get; set; }
        [Required(ErrorMessage = "Password is required")]
        public string Password { get; set; }
    }
}
