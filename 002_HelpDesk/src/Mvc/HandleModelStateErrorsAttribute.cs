/*
 * An action filter that stops any action whose bound input failed validation. It sets status 400
 * and replaces the result: AJAX calls get an ObjectResult listing the errors per field, and other
 * calls get the view named after the action. OnActionExecuting stores the controller in
 * HttpContext.Items. GetViewResult, which the derived exception filter also uses, then renders
 * with that controller's ViewData, so the posted values and their errors reappear in the form.
 * Without a stored controller, GetViewResult builds a new ViewDataDictionary over the action's
 * ModelState.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace HelpDesk.Mvc
{
    public class HandleModelStateErrorsAttribute : Attribute, IActionFilter
    {
        private static readonly object ControllerKey = new object();

        public void OnActionExecuting(ActionExecutingContext context)
        {
            // Stored with the request so GetViewResult can reuse the controller's ViewData; the
            // attribute instance may be shared between requests.
            context.HttpContext.Items[ControllerKey] = context.Controller;

            if (!context.ModelState.IsValid)
            {
                // This is set before the result is chosen, so both the AJAX branch and the view
                // branch respond with 400.
                context.HttpContext.Response.StatusCode = 400;

                context.Result = context.HttpContext.Request.IsAjaxRequest()
                                     ? GetAjaxResult(context.ModelState, "ValidationError")
                                     : GetViewResult(context);
            }
        }

        public void OnActionExecuted(ActionExecutedContext context)
        {}

        protected ViewResult GetViewResult(ActionContext context)
        {
            var viewData = default(ViewDataDictionary);

            // Items holds a controller only after OnActionExecuting has run for this request. A
            // controller that does not derive from Controller makes the cast yield null.
            var controller = context.HttpContext.Items[ControllerKey] as Controller;
            if (controller != null)
                viewData = controller.ViewData;
            else
            {
                var metadataProvider = (IModelMetadataProvider)context.HttpContext.RequestServices.GetService(typeof(IModelMetadataProvider));

                viewData = new ViewDataDictionary(metadataProvider, context.ModelState);
            }

            // The view is found by action name, so a failed Create action renders the Create view
            // again.
            var descriptor = (ControllerActionDescriptor)context.ActionDescriptor;

            return new ViewResult
            {
                ViewName = descriptor.ActionName,
                ViewData = viewData
            };
        }

        protected IActionResult GetAjaxResult(ModelStateDictionary modelState, string errorType)
        {
            var ajaxResult = new { ErrorType = errorType, Errors = ToValidationErrorDetails(modelState) };

            return new ObjectResult(ajaxResult);
        }

        private static IDictionary<string, string[]> ToValidationErrorDetails(ModelStateDictionary modelState)
        {
            // Only fields with errors are kept. For example, a blank Name yields Name mapped to an
            // array holding "Title is required".
            return modelState
                .Where(e => e.Value.Errors.Any())
                .ToDictionary(kv => kv.Key, kv => kv.Value.Errors.Select(x => x.ErrorMessage).ToArray());
        }
    }
}
