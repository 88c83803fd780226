/*
 * Carries a user's profile fields, administrator flag and role; a user without an Id counts as a
 * guest.
 */
using HelpDesk.Services.Dto;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.Implementation
{
    public class UserData: IUserData
    {
        public int? Id { get; set; }
        /// <summary>
        /// Computed rather than stored, so clearing Id turns the user into a guest.
        /// </summary>
        public bool IsGuest => !Id.HasValue;
        public bool IsAdministrator { get; set; }
        public string Login { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public UserEntityKind Role { get; set; }
    }
}
