/*
 * The form posted to activate a requester: optional names and a required password, checked by
 * model validation.
 */
using System.ComponentModel.DataAnnotations;

namespace HelpDesk.Models
{
    public class ActivateRequesterViewModel
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        [Required(ErrorMessage = "Password is required")]
        public string Password { get; set; }
    }
}
