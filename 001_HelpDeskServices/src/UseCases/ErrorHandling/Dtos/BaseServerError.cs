/*
 * Holds the fields shared by the error payload shapes below: type, status and message.
 */
namespace HelpDesk.Services.UseCases.ErrorHandling.Dtos
{
    public class BaseServerError
    {
        public string Type { get; set; }
        public string Status { get; set; }
        public string Message { get; set; }
    }
}
