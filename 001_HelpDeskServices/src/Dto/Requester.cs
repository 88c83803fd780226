/*
 * A requester user, named Requesters in v1 and requesters in v2; its copy constructor retypes any
 * UserBase.
 */
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.Dto
{
    [ApiName("Requesters", "requesters")]
    public class Requester : UserBase
    {
        public Requester()
        {
        }

        public Requester(UserBase user) : base(user)
        {
        }
    }
}
