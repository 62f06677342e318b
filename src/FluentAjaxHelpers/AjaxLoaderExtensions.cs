/*
 * Fluent step that records the loader element ID on a manifest and returns the same manifest.
 */
using System.Web.Mvc;

namespace EVVEVAN.Common.Web.Mvc.FluentAjaxHelpers
{
    public static class AjaxLoaderExtensions
    {
        public static AjaxManifest ActivatesLoader(this AjaxManifest ajaxManifest, string loaderId)
        {
            ajaxManifest.ProcessLoaderID = loaderId;
            return ajaxManifest;
        }
    }
}
