/*
 * Plain error payload holding a message and a details string, thrown inside
 * ErrorResponseException.
 */
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.UseCases.ErrorHandling.Dtos
{
    public class ErrorResponse : IErrorResponse
    {
        public string Message { get; set; }
        public string Details { get; set; }
    }
}
