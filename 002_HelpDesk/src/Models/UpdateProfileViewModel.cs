/*
 * The profile edit form; it has no validation attributes, so any of its fields may be missing.
 */
namespace HelpDesk.Models
{
    public class UpdateProfileViewModel
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
    }
}
