/*
 * Renders a manifest as a call to the client AjaxManager's performRequest, passing this object as
 * JSON and the clicked element.
 */
using System;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Script.Serialization;

namespace EVVEVAN.Common.Web.Mvc.FluentAjaxHelpers
{
    public class AjaxJavaScriptFunction : AjaxManifest
    {
        protected RouteValueDictionary RouteDefinition;
        protected string LinkText;
        protected Object HtmlAttributes;
        
        public AjaxJavaScriptFunction(string requestUrl, HttpVerbs requestMethod):base(requestUrl, requestMethod)
        {
        }

        public override string ToString()
        {
            var serializer = new JavaScriptSerializer();
            // JavaScriptSerializer writes public members only, so the protected fields here are
            // left out.
            string serialized = serializer.Serialize(this);
            return string.Format("DRMvcIntegration.AjaxManager.performRequest({0},$(this))", serialized);
        }


    }
}
