/*
 * Razor helpers. One tells whether a model property has validation errors in the view's
 * ModelState. The other wraps the query string's returnUrl in an AuthRedirectData.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;

namespace HelpDesk.Mvc
{
    public static class HtmlHelperExtensions
    {
        public static bool IsPropertyInvalid<TModel, TProperty>(this IHtmlHelper<TModel> htmlHelper, Expression<System.Func<TModel, TProperty>> expression)
        {
            var fullHtmlFieldName = htmlHelper.NameFor(expression);
            // The key is the full HTML field name, so a nested property such as Address.City
            // matches the key that model binding wrote.
            var modelState = htmlHelper.ViewData.ModelState[fullHtmlFieldName];
            return (modelState != null) && (modelState.Errors.Count > 0);
        }

        public class AuthRedirectData
        {
            public string returnUrl { get; private set; }

            public AuthRedirectData(string returnUrl)
            {
                this.returnUrl = returnUrl;
            }
        }

        public static AuthRedirectData GetAuthRedirectData(this IHtmlHelper helper)
        {
            // A missing returnUrl yields null.
            var returnUrl = (string)helper.ViewContext.HttpContext.Request.Query["returnUrl"];

            return new AuthRedirectData(returnUrl);
        }
    }
}
