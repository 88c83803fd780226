/*
 * A request as read, named Requests in v1 and requests in v2. It adds state, creation date,
 * counts, vote flag, attachments and custom values to RequestBase. IsVoted is filled from the
 * field that ApplyCurrentUserVoteSelectorUseCase adds to the select.
 */
using System;
using System.Collections.Generic;
using HelpDesk.Services.Interfaces.Network;

namespace HelpDesk.Services.Dto
{
    [ApiName("Requests", "requests")]
    public class Request : RequestBase
    {
        public EntityState EntityState { get; set; }
        public DateTime? CreateDate { get; set; }
        public int? VotesCount { get; set; }
        public int? CommentsCount { get; set; }
        public bool? IsVoted { get; set; }
        public object SlaveRelations { get; set; }
        public IList<Attachment> Attachments { get; set; }
        public CustomValues CustomValues { get; set; }
    }
}
