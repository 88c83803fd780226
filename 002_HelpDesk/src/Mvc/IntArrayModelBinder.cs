/*
 * Binds an int array from the first value of one parameter. For example, ids=1,2,3 becomes an
 * array of 1, 2 and 3.
 */
using System.Threading.Tasks;
using System.Linq;
using Microsoft.AspNetCore.Mvc.ModelBinding;

namespace HelpDesk.Mvc
{
    /// <summary>
    /// handles string comma separated values instead of arrays 
    /// </summary>
    public class IntArrayModelBinder : IModelBinder
    {
        public async Task BindModelAsync(ModelBindingContext bindingContext)
        {
            var modelName = bindingContext.ModelName;

            var valueProviderResult = bindingContext.ValueProvider.GetValue(modelName);

            // When the value is missing or empty, Result is left unset, so binding counts as
            // failed.
            if (valueProviderResult.Length > 0 && !string.IsNullOrEmpty(valueProviderResult.FirstValue))
            {
                // Only the first value is split, and every token must parse as an int.
                bindingContext.Model = valueProviderResult.FirstValue.Split(',').Select(int.Parse).ToArray();
                bindingContext.Result = ModelBindingResult.Success(bindingContext.Model);
            }
        }
    }
}
