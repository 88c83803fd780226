/*
 * Holds shared user-facing message text, currently the login-failure message.
 */
using HelpDesk.Services.Dto;

namespace HelpDesk.Controllers
{
    public static class Resources
    {
        public static string LoginFailed = "Most likely you have entered incorrect email or password";
    }
}
