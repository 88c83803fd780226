/*
 * The sign-up form: Email must be present and shaped like an email address, Password must be
 * present, and the names are optional.
 */
using System.ComponentModel.DataAnnotations;

namespace HelpDesk.Models
{
    public class SignUpModel
    {
        [Required(ErrorMessage = "Email is required")]
        [EmailAddress]
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        [Required(ErrorMessage = "Password is required")]
        public string Password { get; set; }
    }
}
