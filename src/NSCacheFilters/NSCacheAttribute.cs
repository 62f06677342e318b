/*
 * An action filter that marks the response as publicly cacheable and, when Duration is positive,
 * sets max-age, sliding expiration and an absolute expiry that many seconds ahead.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace EVVEVAN.Common.Web.Mvc.NSCacheFilters
{
    /// <summary>
    /// Exposes control over caching to the filterable area.
    /// </summary>
    public class NSCacheAttribute : ActionFilterAttribute
    {
        /// <summary>
        /// Measured in seconds; the default of zero leaves the response public with no expiry set.
        /// </summary>
        private int _duration = 0;

        public int Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var cachePolicy = filterContext.HttpContext.Response.Cache;
            
            cachePolicy.SetCacheability(HttpCacheability.Public);

            // A zero or negative Duration stops here, after the cacheability is already set.
            if (Duration <= 0)
                return;

            cachePolicy.SetMaxAge(TimeSpan.FromSeconds(Duration));

            cachePolicy.SetSlidingExpiration(true);

            // For Duration = 60, max-age is 60 seconds and Expires is one minute after the local
            // current time.
            cachePolicy.SetExpires(DateTime.Now.AddSeconds(Duration));
        }
    }
}
