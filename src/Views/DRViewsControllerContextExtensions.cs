/*
 * Adds a DRViews() extension to ControllerContext that constructs a new DRViews from that context
 * on each call.
 */
using System.Web.Mvc;

namespace EVVEVAN.Common.Web.Mvc.Views {
    public static class DRViewsControllerContextExtensions {
        public static EVVEVAN.Common.Web.Mvc.Views.DRViews DRViews(this ControllerContext controllerContext)
        {
            return new EVVEVAN.Common.Web.Mvc.Views.DRViews(controllerContext);
        }

    }
}
