/*
 * Holds the title and message to show on an error page.
 */
namespace HelpDesk.Models
{
    public class ErrorPageModel
    {
        public string Title { get; set; }
        public string Message { get; set; }
    }
}
