namespace HelpDesk.Services.Interfaces.Network
{
    /// <summary>
    /// Maps entity types to resource names and addresses for one API version.
    /// </summary>
    public interface IRestApi
    {
        /// <summary>
        /// Get the URL for the specified resource.
        /// </summary>
        /// <typeparam name="T">The type that corresponds to the resource.</typeparam>
        /// <returns>Absolute URL for the requested resource.</returns>
        string ForResource<T>();

        /// <summary>
        /// Get the name of the service for the resource.
        /// </summary>
        /// <typeparam name="T">The type that corresponds to the resource.</typeparam>
        /// <returns>The name of the service for the resource. Something like "BoardsSimple" for our Boards entity.</returns>
        string GetResourceName<T>();
    }
}
