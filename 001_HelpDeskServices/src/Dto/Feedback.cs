/*
 * Feedback a user sends: the sender's email address and the text.
 */
namespace HelpDesk.Services.Dto
{
    public class Feedback
    {
        public string FromEmail { get; set; }
        public string Text { get; set; }
    }
}
