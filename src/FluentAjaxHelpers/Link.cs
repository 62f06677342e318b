/*
 * Renders a Link manifest as an anchor whose onclick hands the manifest, serialized as JSON, to
 * the client-side AjaxManager.performRequest together with the clicked element.
 */
using System;
using System.Linq.Expressions;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Script.Serialization;

namespace EVVEVAN.Common.Web.Mvc.FluentAjaxHelpers
{
    public class Link<TModel> : AjaxManifest
    {
        protected RouteValueDictionary RouteDefinition;
        protected string LinkText;
        protected object HtmlAttributes;

        public Link(string requestUrl, HttpVerbs requestMethod, string linkText, object htmlAttributes)
            : base(requestUrl, requestMethod)
        {
            LinkText = linkText;
            HtmlAttributes = htmlAttributes;
        }

        public override string ToString()
        {
            var serializer = new JavaScriptSerializer();
            // JavaScriptSerializer writes only public members, so the protected LinkText and
            // HtmlAttributes stay out of the JSON.
            var serialized = serializer.Serialize(this);
            var builder = new TagBuilder("a")
            {
                InnerHtml = (!String.IsNullOrEmpty(LinkText) ? HttpUtility.HtmlEncode(LinkText) : String.Empty)
            };
            builder.MergeAttribute("onclick", String.Format("DRMvcIntegration.AjaxManager.performRequest({0},$(this))", serialized));
            builder.MergeAttribute("href", "javascript:void(0);");
            // MergeAttributes does not replace keys that are already set, so htmlAttributes cannot
            // override onclick or href.
            builder.MergeAttributes(VirtualFormExtensions.ObjectToCaseSensitiveDictionary(HtmlAttributes));
            return builder.ToString(TagRenderMode.Normal);
        }
    }
}
