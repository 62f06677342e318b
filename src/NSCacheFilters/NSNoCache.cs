/*
 * An action filter that marks the response as non-cacheable and requires every cache to revalidate
 * it.
 */
using System.Web;
using System.Web.Mvc;

namespace EVVEVAN.Common.Web.Mvc.NSCacheFilters
{
    /// <summary>
    /// Exposes control over caching to the filterable area.
    /// </summary>
    public class NSNoCache : ActionFilterAttribute
    {


        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var cachePolicy = filterContext.HttpContext.Response.Cache;
            // AllCaches applies the revalidation requirement to both shared and private caches.
            cachePolicy.SetRevalidation(HttpCacheRevalidation.AllCaches);
            cachePolicy.SetCacheability(HttpCacheability.NoCache);
        }
    }
}
