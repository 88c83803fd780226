/*
 * A response-cache attribute preset to no cache location and no-store.
 */
using Microsoft.AspNetCore.Mvc;

namespace HelpDesk.Mvc
{
    public class NoCacheAttribute : ResponseCacheAttribute
    {
        public NoCacheAttribute()
        {
            Location = ResponseCacheLocation.None;
            NoStore = true;
        }
    }
}
