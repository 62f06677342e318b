using System.Web.Mvc;

namespace EVVEVAN.Common.Web.Mvc.FluentAjaxHelpers
{
    public static class AjaxLoaderExtensions
    {
        /// <summary>
        /// Sets the loader on the same instance and returns it for chaining. A later call
        /// overwrites the id.
        /// </summary>
        public static AjaxManifest ActivatesLoader(this AjaxManifest ajaxManfest, string loaderId)
        {
            ajaxManfest.ProcessLoaderID = loaderId;
            return ajaxManfest;
        }
    }
}
