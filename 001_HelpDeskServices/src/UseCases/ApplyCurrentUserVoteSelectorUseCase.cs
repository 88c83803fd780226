/*
 * Extends a list of selected fields with a computed IsVoted field for the signed-in user taken
 * from IUserData; Request.IsVoted receives its value.
 */
using System.Collections.Generic;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Implementation;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
    /// <summary>
    /// Adds the IsVoted field, true when the signed-in user is among the request's requesters.
    /// </summary>
    [UseCase]
    public class ApplyCurrentUserVoteSelectorUseCase
    {
        private readonly IUserData _userData;

        public ApplyCurrentUserVoteSelectorUseCase(IUserData userData)
        {
            _userData = userData;
        }

        public IEnumerable<string> Apply(IEnumerable<string> fields)
        {
            // Guests get no IsVoted field, so their requests come back with IsVoted null.
            if (_userData.IsGuest)
            {
                return fields;
            }
            // For user id 12, this adds IsVoted with the expression Requesters.Count(Id = 12) > 0.
            return fields.AddFields(Query.Field("IsVoted", "Requesters.Count(Id = {0}) > 0".Fmt(_userData.Id)));
        }
    }
}
