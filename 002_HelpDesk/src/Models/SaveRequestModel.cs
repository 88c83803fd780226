/*
 * Binds a request form's fields and pairs each required field with the message shown when it is
 * missing.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using HelpDesk.Services.Dto;

namespace HelpDesk.Models
{
    public class SaveRequestModel
    {
        public int? Id { get; set; }
        [Required(ErrorMessage = "Title is required")]
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// ProductId, PriorityId, RequestTypeId and IsPrivate are nullable so that Required fails
        /// when nothing is posted. A non-nullable int or bool would default to 0 or false and
        /// always pass.
        /// </summary>
        [Required(ErrorMessage = "Select product")]
        public int? ProductId { get; set; }
        [Required(ErrorMessage = "Select priority")]
        public int? PriorityId { get; set; }
        [Required(ErrorMessage = "Select request type")]
        public int? RequestTypeId { get; set; }
        [Required]
        public bool? IsPrivate { get; set; }
        public IList<CustomField> CustomFields { get; set; }
    }
}
