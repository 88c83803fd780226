using HelpDesk.Services.Attributes;
using HelpDesk.Services.Dto;
using HelpDesk.Services.Extensions;
using HelpDesk.Services.Interfaces;

namespace HelpDesk.Services.UseCases
{
    /// <summary>
    /// Where the portal is not global, requesters and guests see only the requests they are a
    /// requester of; otherwise the where clause stays as it is.
    /// </summary>
    [UseCase]
    public class ApplyMyRequestsFilterUseCase
    {
        private readonly IUserData _userData;
        private readonly IHelpDeskAppConfig _appConfig;

        public ApplyMyRequestsFilterUseCase(IUserData userData, IHelpDeskAppConfig appConfig)
        {
            _userData = userData;
            _appConfig = appConfig;
        }

        public string Apply(string where)
        {
            if (_appConfig.IsGlobal || (!_userData.IsGuest && _userData.Role == UserEntityKind.Technician))
            {
                return where;
            }

            // A guest has no id, so no request names them as a requester.
            var myRequests = "requesters.Count(id = {0}) > 0".Fmt(_userData.Id ?? 0);
            return string.IsNullOrWhiteSpace(where) ? myRequests : $"({where}) and ({myRequests})";
        }
    }
}
