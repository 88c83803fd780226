namespace HelpDesk.Services.UseCases.Exceptions
{
    /// <summary>
    /// Marks the exceptions that HandleUseCaseExceptionsAttribute turns into replies.
    /// </summary>
    public interface IUseCaseException : IKnowTheStatusCode
    {
    }
}
