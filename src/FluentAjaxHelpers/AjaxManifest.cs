/*
 * Base for fluent AJAX descriptions: request URL, verb, target container and loader ID, all public
 * so they serialize to JSON.
 */
using System.Web.Mvc;

namespace EVVEVAN.Common.Web.Mvc.FluentAjaxHelpers
{
    public abstract class AjaxManifest
    {
        public string RequestUrl { get; set; }
        public string RequestMethod { get; set; }
        public AjaxContainer RecipientContainer { get; set; }
        public string ProcessLoaderID { get; set; }

        public AjaxManifest(string requestUrl, HttpVerbs requestMethod)
        {
            RequestUrl = requestUrl;
            // Stored as the enum name, e.g. HttpVerbs.Get gives "Get".
            RequestMethod = requestMethod.ToString();
        }

    }
}
