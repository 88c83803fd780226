/*
 * Fields that staff and requesters have in common. The copy constructor copies each field one by
 * one, Password included, so that User and Requester can retype a UserBase. A null argument throws
 * NullReferenceException. A field added here must also be added to the copy constructor.
 */
namespace HelpDesk.Services.Dto
{
    public class UserBase : IdHolder
    {
        public UserBase()
        {
        }

        public UserBase(UserBase user)
        {
            Id = user.Id;
            FirstName = user.FirstName;
            LastName = user.LastName;
            FullName = user.FullName;
            Login = user.Login;
            Email = user.Email;
            Password = user.Password;
            Kind = user.Kind;
        }

        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName { get; set; }
        public string Login { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public UserEntityKind? Kind { get; set; }
    }
}
