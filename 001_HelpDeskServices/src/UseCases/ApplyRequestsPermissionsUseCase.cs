using System.Collections.Generic;
using System.Linq;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
    /// <summary>
    /// Narrows a where clause to the requests the current user may see: requests of products; a
    /// guest sees no private request, a requester only the private ones they are a requester of;
    /// staff see every request of a product.
    /// </summary>
    [UseCase]
    public class ApplyRequestsPermissionsUseCase
    {
        private readonly IUserData _userData;

        public ApplyRequestsPermissionsUseCase(IUserData userData)
        {
            _userData = userData;
        }

        public string Apply(string where)
        {
            var clauses = new List<string>();
            if (!string.IsNullOrWhiteSpace(where))
            {
                clauses.Add(where);
            }
            clauses.Add("project.isProduct == true");

            if (_userData.IsGuest)
            {
                clauses.Add("isPrivate == false");
            }
            else if (_userData.Role != UserEntityKind.Technician)
            {
                clauses.Add("isPrivate == false or requesters.Count(id = {0}) > 0".Fmt(_userData.Id));
            }

            return string.Join(" and ", clauses.Select(clause => $"({clause})"));
        }
    }
}
