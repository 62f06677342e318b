/*
 * A WebForms view engine whose view and partial search paths come from a caller-supplied function,
 * evaluated for each controller context. Views are built as WebFormView instances, master pages
 * are looked up in two fixed locations, and a path counts as existing only if BuildManager can
 * compile it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using System.Web.Compilation;
using System.Web;
using System.Web.Routing;

namespace EVVEVAN.Common.Web.Mvc.ViewEngines {
    public class GenericViewEngine : ContextSpecificViewEngine {

        /// <summary>
        /// Called for every view or partial lookup, so its result can differ from one request to
        /// the next.
        /// </summary>
        private Func<ControllerContext, IEnumerable<string>> SelectView;

        public GenericViewEngine(Func<ControllerContext, IEnumerable<string>> selectView) {
            SelectView = selectView;
        }

        protected override IView CreatePartialView(ControllerContext controllerContext, string partialPath) {
            return new WebFormView(controllerContext, partialPath);
        }

        protected override IView CreateView(ControllerContext controllerContext, string viewPath, string masterPath) {
            return new WebFormView(controllerContext, viewPath, masterPath);
        }

        private string[] CreateLocationFormats(ControllerContext controllerContext) {
            // Views and partials share the same location list.
            return SelectView(controllerContext).ToArray();
        }

        protected override string[] CreatePartialViewLocationFormats(ControllerContext controllerContext) {
            return CreateLocationFormats(controllerContext);
        }

        protected override string[] CreateViewLocationFormats(ControllerContext controllerContext) {
            return CreateLocationFormats(controllerContext);
        }

        protected override string[] CreateMasterLocationFormats(ControllerContext controllerContext) {

            // {1} is replaced by the controller name and {0} by the master name.
            return new string[] { "~/Views/{1}/{0}.master", "~/Views/Shared/{0}.master" };
        }

        protected override bool FileExists(ControllerContext controllerContext, string virtualPath) {
            try {
                // Existence is judged by compiling the path, so a file that fails to compile is
                // treated as missing.
                var compiled = BuildManager.CreateInstanceFromVirtualPath(virtualPath, typeof(object));

                return compiled != null;
            }
            catch (HttpException httpException) {
                // A 404 means the path is absent; other HTTP errors are rethrown, and any non-HTTP
                // exception below yields false.
                if (httpException.GetHttpCode() == 404) {
                    return false;
                }

                throw;
            }
            catch {
                return false;
            }
        }
    }
}
