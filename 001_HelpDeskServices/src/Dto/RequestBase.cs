/*
 * Fields that requests share whether read or saved: the description, the privacy flag, and
 * references to project, priority, type and owner, on top of General's Id and Name.
 */
namespace HelpDesk.Services.Dto
{
    public class RequestBase : General
    {
        public string Description { get; set; }
        public bool? IsPrivate { get; set; }
        public Project Project { get; set; }
        public Priority Priority { get; set; }
        public RequestType RequestType { get; set; }
        public UserBase Owner { get; set; }
    }
}
