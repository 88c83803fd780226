/*
 * The kind of a user; the permission use cases treat only Technician as staff.
 */
namespace HelpDesk.Services.Dto
{
    public enum UserEntityKind
    {
        Unknown,
        Technician,
        Requester
    }
}
