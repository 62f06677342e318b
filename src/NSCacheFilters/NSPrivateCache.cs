/*
 * An action filter that limits caching to the client and marks the response as already expired.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace EVVEVAN.Common.Web.Mvc.NSCacheFilters
{
    /// <summary>
    /// Exposes control over caching to the filterable area.
    /// </summary>
    public class NSPrivateCache : ActionFilterAttribute
    {


        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var cachePolicy = filterContext.HttpContext.Response.Cache;
            // An expiry of the current time makes the client treat the copy as stale straight
            // away.
            cachePolicy.SetExpires(System.DateTime.Now);
            cachePolicy.SetCacheability(HttpCacheability.Private);
        }
    }
}
