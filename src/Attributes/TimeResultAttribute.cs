/*
 * When enabled by the constructor argument, times an action from just before it runs to just
 * after. It then hands the milliseconds, with the lowercased controller and action names, to
 * TimeResultCache.
 */
using System;
using System.Web.Mvc;
using System.Runtime.Caching;
namespace EVVEVAN.Common.Web.Mvc.Attributes
{
    public class TimeResultAttribute : ActionFilterAttribute
    {
        private readonly bool _timeResult;

        public TimeResultAttribute(bool timeResult = false)
        {
            _timeResult = timeResult;
        }

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if(!_timeResult) return;
            // Ticks are 100-nanosecond units. Kept in the request's Items, as all requests share
            // this attribute.
            filterContext.HttpContext.Items[this] = DateTime.Now.Ticks;
        }

        public override void OnActionExecuted(ActionExecutedContext filterContext)
        {
            if (!_timeResult) return;
            var endTicks = DateTime.Now.Ticks;
            // The start tick is keyed by this instance, so it matches the value this attribute
            // stored on this request. It unboxes as a long, which is the type OnActionExecuting
            // stores.
            var elapsedTicks = endTicks - (long)filterContext.HttpContext.Items[this];
            var timeSpan = new TimeSpan(elapsedTicks);

            // Route data must hold controller and action values, or ToString throws.
            TimeResultCache.AddTimeResult(timeSpan.TotalMilliseconds, filterContext.RouteData.Values["controller"].ToString().ToLower(), filterContext.RouteData.Values["action"].ToString().ToLower());
        }
    }
}
