/*
 * Returns the stored help desk config after checking that the token may read it. When no config is
 * stored, null is returned with no token check. Otherwise, if _hasAccess.Apply rejects the token,
 * VerifyTokenUseCase tests it against the stored settings, and a failure there throws
 * ActionForbiddenException. Passing either check returns the config.
 */
using System.Threading.Tasks;
using HelpDesk.Services.Attributes;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases.Exceptions;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class GetHelpDeskConfigUseCase
    {
        private readonly HasAccessToHelpDeskConfig _hasAccess;
        private readonly VerifyTokenUseCase _tokenUseCase;
        private readonly IConfigRepository _repository;

        public GetHelpDeskConfigUseCase(HasAccessToHelpDeskConfig hasAccess, VerifyTokenUseCase tokenUseCase, IConfigRepository repository)
        {
            _hasAccess = hasAccess;
            _tokenUseCase = tokenUseCase;
            _repository = repository;
        }

        public async Task<IHelpDeskConfig> Get(string token)
        {
            var settings = _repository.Get();
            if (settings != null && !_hasAccess.Apply(token))
            {
                var hasAccess = await _tokenUseCase.HasTpConnection(settings, token);
                if (!hasAccess)
                {
                    throw new ActionForbiddenException("Invalid token");
                }
            }

            return settings;
        }
    }
}
