/*
 * Holds the JSON media type as one shared constant.
 */
namespace HelpDesk.Services.Implementation
{
    public class Formats
    {
        public const string ApplicationJson = "application/json";
    }
}
