/*
 * Carries a new comment's required text and an optional ParentId.
 */
using System.ComponentModel.DataAnnotations;

namespace HelpDesk.Models
{
    public class AddComment
    {
        [Required(ErrorMessage = "Description is required")]
        public string Description { get; set; }
        public int? ParentId { get; set; }
    }
}
