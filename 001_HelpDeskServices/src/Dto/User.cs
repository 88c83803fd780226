/*
 * A staff user, named Users in v1 and users in v2; IsAdministrator true gives the Administrator
 * role claim at sign-in.
 */
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.Dto
{
    [ApiName("Users", "users")]
    public class User : UserBase
    {
        public User()
        {
        }

        public User(UserBase user) : base(user)
        {
        }

        public bool? IsAdministrator { get; set; }
    }
}
