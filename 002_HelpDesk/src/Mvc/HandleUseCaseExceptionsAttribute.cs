/*
 * Extends the model-state filter to turn use-case exceptions thrown by actions into responses.
 * Exceptions that do not implement IUseCaseException are left for other handlers. The others set
 * the status code they carry. If they also carry errors, those errors are copied into ModelState
 * and returned either as AJAX errors tagged with the exception's ErrorType or as the action's
 * view.
 */
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Filters;
using HelpDesk.Services.UseCases.Exceptions;
using HelpDesk.Services.Extensions;

namespace HelpDesk.Mvc
{
    public class HandleUseCaseExceptionsAttribute : HandleModelStateErrorsAttribute, IExceptionFilter
    {
        public void OnException(ExceptionContext context)
        {

            //if original exception isn't IUseCaseException, return and leave it unhandled
            var exc = context.Exception as IUseCaseException;
            if (exc == null) return;

            // When StatusCode is null, the response keeps its current status.
            FillResponseStatusCode(exc, context.HttpContext.Response);

            //if it doesn't have errors container return an empty result
            var exceptionContainer = context.Exception as IHaveErrors;
            if (exceptionContainer == null)
            {
                // With no errors to show, the result has no body, so only the status code is
                // meaningful.
                context.Result = new EmptyResult();
                return;
            }

            FillModelStateWithErrors(exceptionContainer, context.ModelState);

            // GetViewResult uses the controller stored by OnActionExecuting. If none is stored, it
            // falls back to new ViewData over this ModelState.
            context.Result = context.HttpContext.Request.IsAjaxRequest()
                                 ? GetAjaxResult(context.ModelState, exceptionContainer.ErrorType)
                                 : GetViewResult(context);
        }

        private void FillResponseStatusCode(IKnowTheStatusCode exception, HttpResponse response)
        {
            if (exception.StatusCode.HasValue) response.StatusCode = (int)exception.StatusCode.Value;
        }

        private static void FillModelStateWithErrors(IHaveErrors errorsContainer, ModelStateDictionary modelStateDictionary)
        {
            if (errorsContainer == null) return;

            // Flattens each field's message list into pairs. For example, Name mapped to two
            // messages adds two model errors under Name.
            var errors = errorsContainer.Errors.SelectMany(kv => kv.Value.Select(v => new { Field = kv.Key, Message = v }));
            errors.ForEach(error => modelStateDictionary.AddModelError(error.Field, error.Message));
        }
    }
}
