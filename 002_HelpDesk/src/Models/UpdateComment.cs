/*
 * Carries the edited text of an existing comment, which must not be empty.
 */
using System.ComponentModel.DataAnnotations;

namespace HelpDesk.Models
{
    public class UpdateComment
    {
        [Required(ErrorMessage = "Description is required")]
        public string Description { get; set; }
    }
}
