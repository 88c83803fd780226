/*
 * The sign-in form: an email or login and a password, both required, plus RememberMe, which
 * RefreshAuthorizationInfo turns into a persistent cookie.
 */
using System.ComponentModel.DataAnnotations;

namespace HelpDesk.Models
{
    public class CredentialsViewModel
    {
        [Required(ErrorMessage = "Email or login is required")]
        public string EmailOrLogin { get; set; }
        [Required(ErrorMessage = "Password is required")]
        public string Password { get; set; }
        public bool RememberMe { get; set; }
    }
}
