/*
 * Serves product data under api/v1/product through two use cases. A plain GET lists all products,
 * and GET {id}/customfields returns the request custom field definitions for one product id. Both
 * results go out unchanged as ObjectResult, and the app config is handed to the
 * AuthorizedController base.
 */
using System.Threading.Tasks;
using HelpDesk.Controllers.Base;
using HelpDesk.Mvc;
using HelpDesk.Services.Interfaces;
using HelpDesk.Services.UseCases;
using Microsoft.AspNetCore.Mvc;

namespace HelpDesk.Controllers
{
    [Route("api/v1/[controller]")]
    [NoCache]
    [HandleUseCaseExceptions]
    public class ProductController : AuthorizedController
    {
        readonly GetProductsUseCase _getProductsUseCase;
        readonly GetCustomFieldsDefinitionsUseCase _getCustomFieldsDefinitionsUseCase;

        public ProductController(IHelpDeskAppConfig appConfig, GetProductsUseCase getProductsUseCase, GetCustomFieldsDefinitionsUseCase getCustomFieldsDefinitionsUseCase)
            : 
            base(appConfig) 
        {
            _getProductsUseCase = getProductsUseCase;
            _getCustomFieldsDefinitionsUseCase = getCustomFieldsDefinitionsUseCase;
        }

        [HttpGet]
        public async Task<IActionResult> GetAll()
        {
            var projects = await _getProductsUseCase.Get();

            return new ObjectResult(projects);
        }

        /// <summary>
        /// The route name lets other code build this URL by name. With no route constraint, a
        /// non-numeric segment still reaches the action and binds id as 0.
        /// </summary>
        [HttpGet("{id}/customfields", Name="GetCustomFieldsByProjectId")]
        public async Task<IActionResult> GetCustomFieldsByProjectId(int id)
        {
            var customFields =await _getCustomFieldsDefinitionsUseCase.GetRequestCustomFieldsDefinitions(id, true);

            return new ObjectResult(customFields);
        }

    }
}
