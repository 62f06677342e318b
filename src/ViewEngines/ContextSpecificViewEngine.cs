/*
 * Implements MVC's view lookup on every call. It asks the subclass for location formats and probes
 * each formatted path through FileExists. The first hit goes to the subclass's CreateView or
 * CreatePartialView. Paths that miss are gathered in one list, so a failed result can report every
 * location tried.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Web.Hosting;
using System.Web.Mvc;

namespace EVVEVAN.Common.Web.Mvc.ViewEngines {
    /// <summary>
    /// Finds views in location formats that the subclass gives for each controller context: {0}
    /// is the view name and {1} the controller name, and the first existing path wins. Nothing is
    /// cached between calls.
    /// </summary>
    public abstract class ContextSpecificViewEngine : IViewEngine {

        protected abstract IView CreateView(ControllerContext controllerContext, string viewPath, string masterPath);

        protected abstract IView CreatePartialView(ControllerContext controllerContext, string partialPath);

        protected abstract string[] CreateViewLocationFormats(ControllerContext controllerContext);

        protected abstract string[] CreatePartialViewLocationFormats(ControllerContext controllerContext);

        protected abstract string[] CreateMasterLocationFormats(ControllerContext controllerContext);

        /// <summary>
        /// Virtual so a subclass can probe somewhere other than the hosting environment's
        /// VirtualPathProvider, which this default asks.
        /// </summary>
        protected virtual bool FileExists(ControllerContext controllerContext, string virtualPath) {
            return HostingEnvironment.VirtualPathProvider.FileExists(virtualPath);
        }

        public ViewEngineResult FindPartialView(ControllerContext controllerContext, string partialViewName, bool useCache) {
            var searchedLocations = new List<string>();
            var partialPath = FindPath(controllerContext, CreatePartialViewLocationFormats(controllerContext), partialViewName, searchedLocations);

            // Null means no format produced an existing file, and the result then carries only the
            // searched paths.
            if (partialPath == null) {
                return new ViewEngineResult(searchedLocations);
            }

            return new ViewEngineResult(CreatePartialView(controllerContext, partialPath), this);
        }

        public ViewEngineResult FindView(ControllerContext controllerContext, string viewName, string masterName, bool useCache) {
            // The view and master searches add to this same list, so a failed lookup reports both
            // sets of paths.
            var searchedLocations = new List<string>();
            var viewPath = FindPath(controllerContext, CreateViewLocationFormats(controllerContext), viewName, searchedLocations);
            // An empty master name skips the master search and passes String.Empty on. A named
            // master that is not found gives null and fails the lookup just like a missing view.
            var masterPath = String.IsNullOrEmpty(masterName)
                                 ? String.Empty
                                 : FindPath(controllerContext, CreateMasterLocationFormats(controllerContext), masterName, searchedLocations);

            if (viewPath == null || masterPath == null) {
                return new ViewEngineResult(searchedLocations);
            }

            return new ViewEngineResult(CreateView(controllerContext, viewPath, masterPath), this);
        }

        /// <summary>
        /// Views that are not IDisposable are left alone.
        /// </summary>
        public void ReleaseView(ControllerContext controllerContext, IView view) {
            var disposable = view as IDisposable;
            if (disposable != null) {
                disposable.Dispose();
            }
        }

        /// <summary>
        /// Formats each location in order with the name as {0} and the route's controller as {1}.
        /// For example, "~/Views/{1}/{0}.aspx" with Index under Home gives ~/Views/Home/Index.aspx.
        /// Only misses are added to searchedLocations, and the first hit returns at once.
        /// </summary>
        private string FindPath(ControllerContext controllerContext, string[] locationFormats, string name, List<string> searchedLocations) {
            // GetRequiredString throws when the route data has no controller value.
            var controllerName = controllerContext.RouteData.GetRequiredString("controller");

            foreach (var locationFormat in locationFormats) {
                var virtualPath = String.Format(CultureInfo.InvariantCulture, locationFormat, name, controllerName);
                if (FileExists(controllerContext, virtualPath)) {
                    return virtualPath;
                }
                searchedLocations.Add(virtualPath);
            }

            return null;
        }
    }
}
