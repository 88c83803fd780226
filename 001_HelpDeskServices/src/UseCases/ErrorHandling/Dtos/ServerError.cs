/*
 * Generic error payload whose Error and InnerException bodies share one type.
 */
namespace HelpDesk.Services.UseCases.ErrorHandling.Dtos
{
    public class ServerError<TBody> : BaseServerError
    {
        public TBody Error { get; set; }
        public TBody InnerException { get; set; }
    }
}
