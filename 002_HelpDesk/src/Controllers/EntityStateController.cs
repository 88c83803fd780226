/*
 * Returns the request states available for a set of products, exactly as the entity-states use
 * case gives them.
 */
using System.Threading.Tasks;
using HelpDesk.Mvc;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;
using Microsoft.AspNetCore.Mvc;

namespace HelpDesk.Controllers
{
    [Route("api/v1/[controller]")]
    [HandleUseCaseExceptions]
    public class EntityStateController : Base.AuthorizedController
    {
        private readonly GetEntityStatesUseCase _getEntityStatesUseCase;

        #region Constructor
        public EntityStateController(IHelpDeskAppConfig appConfig, GetEntityStatesUseCase getEntityStatesUseCase)
            : base(appConfig)
        {
            _getEntityStatesUseCase = getEntityStatesUseCase;
        }
        #endregion
        
        [HttpGet]
        public async Task<IActionResult> GetRequestStatesByProductIds([ModelBinder(BinderType = typeof(IntArrayModelBinder)) ] int[] productIds)
        {
            var options = await _getEntityStatesUseCase.GetRequestStatesForProducts(productIds);

            return new ObjectResult(options);
        }
    }
}
