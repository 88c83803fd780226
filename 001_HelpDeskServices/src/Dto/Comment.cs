/*
 * A comment record, named Comments in v1 and comments in v2 of the API;
 * ApplyAttachmentsUrlReplaceUseCase rewrites its Description using General's id.
 */
using System;
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.Dto
{
    [ApiName("Comments", "comments")]
    public class Comment : IdHolder
    {
        public int? ParentId { get; set; }
        public DateTime? CreateDate { get; set; }
        public string Description { get; set; }
        public General General { get; set; }
        public UserBase Owner { get; set; }
    }
}
