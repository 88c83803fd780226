using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases.ErrorHandling
{
    /// <summary>
    /// Allows to handle Network requests depending on returned codes
    /// and provide custom handling methods.
    /// </summary>
    public interface IResponseHandler
    {
        /// <summary>
        /// Return true when the responseHandler
        /// is able to correctly handle a given object
        /// </summary>
        /// <param name="response">HTTP Response to check.</param>
        /// <returns>True wen the responseHandler able to handle something.</returns>
        bool CanHandle(IRestResponse response);

        /// <summary>
        /// Performs handling of responses.
        /// </summary>
        /// <param name="response">HTTP Response to check.</param>
        void Handle(IRestResponse response);
    }
}
