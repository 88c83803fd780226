/*
 * Read-only view of a user: identity, names, guest and administrator flags, and role.
 */
using HelpDesk.Services.Dto;

namespace HelpDesk.Services.Interfaces
{
    public interface IUserData
    {
        /// <summary>
        /// Nullable, so a user may have no id.
        /// </summary>
        int? Id { get; }
        bool IsGuest { get; }
        bool IsAdministrator { get; }
        string Login { get; }
        string Email { get; }
        string FirstName { get; }
        string LastName { get; }
        UserEntityKind Role { get; }
    }
}
