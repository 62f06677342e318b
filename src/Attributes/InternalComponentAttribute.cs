/*
 * Refuses any request that carries an X-Client-IP header: it adds a refusal header and sets an
 * empty ContentResult, which stops the action from running.
 */
using System.Web;
using System.Web.Mvc;

namespace EVVEVAN.Common.Web.Mvc.Attributes
{
    public class InternalComponentAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            if (filterContext.RequestContext.HttpContext.Request.Headers["X-Client-IP"] != null)
            {
                filterContext.RequestContext.HttpContext.Response.AddHeader("X-EVVEVAN-Request-Refused", "NOT-ALLOWED");
                filterContext.Result=new ContentResult();
            }
            base.OnActionExecuting(filterContext);
        }

    }
}
