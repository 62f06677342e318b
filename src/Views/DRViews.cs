/*
 * Yields four path formats, controller-specific .aspx and .ascx first, then the shared ones. The
 * controller folder is read from the context's route data each time enumeration starts.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web.Mvc;

namespace EVVEVAN.Common.Web.Mvc.Views {
    /// <summary>
    /// The WebForms view locations for a context's controller, then the shared ones. {0} is the
    /// view name.
    /// </summary>
    public class DRViews : IEnumerable<string> {

        private readonly ControllerContext ControllerContext;

        public DRViews(ControllerContext controllerContext) {
            ControllerContext = controllerContext;
        }

        public IEnumerator<string> GetEnumerator() {
            var controllerName = ControllerContext.RouteData.GetRequiredString("controller");

            // The controller name is joined in directly rather than left as {1}, so only {0}
            // remains for a formatter to fill.
            yield return "~/Views/" + controllerName + "/{0}.aspx";
            yield return "~/Views/" + controllerName + "/{0}.ascx";
            yield return "~/Views/Shared/{0}.aspx";
            yield return "~/Views/Shared/{0}.ascx";
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }
}
