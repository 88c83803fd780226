using HelpDesk.Services.Attributes;

namespace HelpDesk.Services.UseCases
{
    [UseCase]
    public class ApplyProductsPermissionsUseCase
    {
        /// <summary>
        /// The where clause of the projects the portal offers: those flagged as products.
        /// </summary>
        public string GetProductPermissions()
        {
            return "isProduct == true";
        }
    }
}
