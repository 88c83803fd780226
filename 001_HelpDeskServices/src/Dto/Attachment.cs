/*
 * An attachment record as the tracker API returns it, named Attachments in v1 and attachments in
 * v2 of the REST API.
 */
using System;
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.Dto
{
    [ApiName("Attachments", "attachments")]
    public class Attachment : IdHolder
    {
        public string Name { get; set; }
        public Uri Uri { get; set; }
        public Uri ThumbnailUri { get; set; }
        public General General { get; set; }
    }
}
