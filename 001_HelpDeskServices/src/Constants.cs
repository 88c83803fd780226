/*
 * Holds the separator placed between custom field names, a comma.
 */
namespace HelpDesk.Services
{
    public static class Constants
    {
        public static string CustomFieldNamesSeparator => ",";
    }
}
