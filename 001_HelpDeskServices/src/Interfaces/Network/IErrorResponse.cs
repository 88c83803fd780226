/*
 * An error reply carrying a message and further detail text.
 */
namespace HelpDesk.Services.Interfaces.Network
{
    public interface IErrorResponse
    {
        string Message { get; }
        string Details { get; }
    }
}
