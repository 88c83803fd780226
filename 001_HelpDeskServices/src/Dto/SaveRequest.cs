/*
 * A request as written, under the same Requests names as Request, with its requesters, custom
 * fields and source type.
 */
using System.Collections.Generic;
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.Dto
{
    [ApiName("Requests", "requests")]
    public class SaveRequest : RequestBase
    {
        public IList<Requester> Requesters { get; set; }
        public IList<CustomField> CustomFields { get; set; }
        public SourceTypeEnum? SourceType { get; set; }
    }
}
