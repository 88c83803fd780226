/*
 * A request type with its name and icon, named RequestTypes in v1 and requestTypes in v2.
 */
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.Dto
{
    [ApiName("RequestTypes", "requestTypes")]
    public class RequestType : IdHolder
    {
        public string Name { get; set; }
        public string Icon { get; set; }
    }
}
