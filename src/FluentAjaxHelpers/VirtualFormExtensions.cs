/*
 * Provides the markup that delimits a virtual form, a div with class virtualForm that
 * FormSubmitButtonFor buttons are placed inside, plus shared helpers. Link and
 * VirtualFormSubmitButton call ObjectToCaseSensitiveDictionary to turn an anonymous attribute
 * object into tag attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Web.Mvc;
using System.Web.Routing;

namespace EVVEVAN.Common.Web.Mvc.FluentAjaxHelpers {
    public static class VirtualFormExtensions {

        public static string BeginVirtualForm(this HtmlHelper helper, string prefix, object htmlAttributes) {
            var tag = new TagBuilder("div");
            // Setting class first means a class in htmlAttributes is ignored, because
            // MergeAttributes keeps existing keys.
            tag.MergeAttribute("class", "virtualForm");
            tag.MergeAttributes(ObjectToCaseSensitiveDictionary(htmlAttributes));
            // Returns only the opening tag, so each call must be paired with EndVirtualForm.
            return tag.ToString(TagRenderMode.StartTag);
        }

        public static string EndVirtualForm(this HtmlHelper helper) {
            // Closes the div opened by BeginVirtualForm.
            return "</div>";
        }

        /// <summary>
        /// Reads each property through TypeDescriptor, so an anonymous object such as new { id =
        /// "x" } becomes {"id": "x"}.
        /// </summary>
        public static Dictionary<string, object> ObjectToCaseSensitiveDictionary(object values) {
            var dictionary = new Dictionary<string, object>(StringComparer.Ordinal);
            if (values != null) {
                foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(values)) {
                    dictionary[prop.Name] = prop.GetValue(values);
                }
            }
            return dictionary;
        }

        /// <summary>
        /// Keys already present in routeValues are never overwritten by the current route.
        /// </summary>
        public static RouteValueDictionary ConsolidateRouteValues(object routeValues, RequestContext requestContext)
        {
            var mergedRouteCollection = new RouteValueDictionary(routeValues);
            foreach (var key in requestContext.RouteData.Values.Keys)
            {
                if (!mergedRouteCollection.ContainsKey(key))
                {
                    var value = requestContext.RouteData.Values[key];

                    //only simple value types from the current route are carried over
                    if (value is string || value is int || value is bool)
                        mergedRouteCollection.Add(key, value);
                }
            }
            return mergedRouteCollection;
        }

    }
}
