/*
 * Renders anchor tags whose onclick calls a client-side AjaxManager, and turns route values into
 * virtual paths for such calls. URLs come from the routing table, and the data for each call is
 * serialized to JSON with JavaScriptSerializer and placed in the onclick attribute. AjaxLink sends
 * a one-element JSON array that holds the URL, the target element, the parameters and an optional
 * loader. DRVirtualFormSubmitLink passes the URL, the target and a JSON array of form member names
 * to virtualFormSubmit.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Script.Serialization;

namespace EVVEVAN.Common.Web.Mvc.AjaxExtensions
{
    public static class MootoolsAjaxHelper
    {
        public static string AjaxUrl(this HtmlHelper htmlHelper, object routeValues)
        {
            // Each public property of the anonymous object becomes a dictionary entry, e.g. new {
            // controller = "Home", action = "Index" }. If no route matches, GetVirtualPath returns
            // null and reading VirtualPath throws.
            RouteValueDictionary valDict = new RouteValueDictionary(routeValues);
            return RouteTable.Routes.GetVirtualPath(htmlHelper.ViewContext.RequestContext, valDict).VirtualPath;
        }

        public static string AjaxLink(this HtmlHelper htmlHelper, string linkText, string targetElement, object routeValues, object htmlAttributes)
        {

            // Both public overloads pass a null loader ID, so on these paths processLoader is
            // always serialized as null.
            return AjaxLink(linkText, targetElement, routeValues, htmlAttributes, null, null, ProcessLoaderOrientation.Top);
        }


        public static string AjaxLink(this HtmlHelper htmlHelper, string linkText, string targetElement, object routeValues,
            object htmlAttributes, object parameters)
        {

            return AjaxLink(linkText, targetElement, routeValues, htmlAttributes, parameters, null, ProcessLoaderOrientation.Top);
        }

        private static string AjaxLink(string linkText, string targetElement, object routeValues,
            object htmlAttributes, object parameters, string ProcessLoaderID, ProcessLoaderOrientation LoaderOrientation)
        {

            // Resolves without the view's request context, unlike AjaxUrl.
            var virtualUrl = RouteTable.Routes.GetVirtualPath(null,null, new RouteValueDictionary(routeValues)).VirtualPath;
            var serializer = new JavaScriptSerializer();

            // Wrapped in a list so the client receives a JSON array of recipients, here with one
            // element.
            List<object> recipientList = new List<object>();
            recipientList.Add(new
                                  {
                                      virtualUrl = virtualUrl,
                                      targetElement = targetElement,
                                      parameters = parameters,
                                      processLoader = string.IsNullOrEmpty(ProcessLoaderID)
                                                          ? null
                                                          : new {ProcessLoaderID = ProcessLoaderID, LoaderOrientation = LoaderOrientation.ToString()}
                                  });
            string serializedRecipientList = serializer.Serialize(recipientList);
            
            // Link text is HTML-encoded; null or empty text gives an empty anchor.
            TagBuilder tagBuilder = new TagBuilder("a"){ InnerHtml = !string.IsNullOrEmpty(linkText) ? HttpUtility.HtmlEncode(linkText) : string.Empty};
            tagBuilder.MergeAttributes(new RouteValueDictionary(htmlAttributes));
            // MergeAttribute does not replace existing keys by default, so an href or onclick
            // given in htmlAttributes takes precedence over these.
            tagBuilder.MergeAttribute("href", "javascript:void(0);");
			// TagBuilder attribute-encodes values when rendering, so the double quotes in the JSON
			// survive inside the attribute.
			tagBuilder.MergeAttribute("onclick", string.Format("DRMVCCommon.AjaxManager.send({0}, $(this));", serializedRecipientList));
            return tagBuilder.ToString(TagRenderMode.Normal);
        }

        private static string GetVirtualUrl(object RouteValues)
        {

            RouteValueDictionary valDict = new RouteValueDictionary(RouteValues);
            return RouteTable.Routes.GetVirtualPath(null,null, valDict).VirtualPath;
        }

        public static string GetVirtualUrl(this HtmlHelper helper, object RouteValues)
        {
            // Exposes the private overload as an HtmlHelper extension; the helper itself is not
            // used.
            return GetVirtualUrl(RouteValues);
        }

        public static string DRVirtualFormSubmitLink(this HtmlHelper htmlHelper, string linkText, string targetElement, 
            object routeValues, object htmlAttributes, params string[] formMembers)
        {
            var virtualUrl = RouteTable.Routes.GetVirtualPath(htmlHelper.ViewContext.RequestContext, 
                new RouteValueDictionary(routeValues)).VirtualPath;
            var serializer = new JavaScriptSerializer();
            // An empty params array serializes as [].
            string formMembersJson = serializer.Serialize(formMembers);

            TagBuilder tagBuilder = new TagBuilder("a") { InnerHtml = !string.IsNullOrEmpty(linkText) ? HttpUtility.HtmlEncode(linkText) : string.Empty };
            tagBuilder.MergeAttributes(new RouteValueDictionary(htmlAttributes));
            tagBuilder.MergeAttribute("href", "javascript:void(0);");
            tagBuilder.MergeAttribute("onclick", string.Format("DRMVCCommon.AjaxManager.virtualFormSubmit($(this), \"{0}\", \"{1}\", {2});", virtualUrl, targetElement, formMembersJson));
            return tagBuilder.ToString(TagRenderMode.Normal);
        }

    }
}
