using System.Web;

using System.IO.Compression;
using System.Web.Mvc;
using System.Web.UI;

namespace EVVEVAN.Common.Web.Mvc.Attributes
{
    /// <summary>
    /// Overrides only OnActionExecuting, which leaves the request unchanged.
    /// </summary>
    public class CompressAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {

            
        }
    }
}
