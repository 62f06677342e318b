/*
 * Renders a POST submit button for a virtual form, serializing the manifest and the list of form
 * member ids as JSON into an onclick call to the client-side AjaxManager.virtualFormSubmit.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Web.Mvc;
using System.Web.Routing;
using System.Web.Script.Serialization;

namespace EVVEVAN.Common.Web.Mvc.FluentAjaxHelpers { 
    public class VirtualFormSubmitButton<TModel> : AjaxManifest {
        protected string LinkText;
        protected object HtmlAttributes;

        /// <summary>
        /// Being public, this list of element ids is part of the serialized JSON, unlike LinkText
        /// and HtmlAttributes.
        /// </summary>
        public List<string> FormMembers;


        public VirtualFormSubmitButton(string requestUrl, HttpVerbs requestMethod, string linkText, object htmlAttributes, List<string> formMembers)
            : base(requestUrl, requestMethod) {
            LinkText = linkText;
            HtmlAttributes = htmlAttributes;
            FormMembers = formMembers;
        }

        public override string ToString() {
            var serializer = new JavaScriptSerializer();
            var serialized = serializer.Serialize(this);

            var button = new TagBuilder("input");
            button.MergeAttribute("onclick", String.Format("DRMvcIntegration.AjaxManager.virtualFormSubmit({0}, $(this))", serialized));
            button.MergeAttribute("type", "button");
            // TagBuilder attribute-encodes the value when rendering, so LinkText needs no manual
            // encoding here.
            button.MergeAttribute("value", LinkText);
            // Caller attributes cannot replace onclick, type or value because those keys are
            // already set.
            button.MergeAttributes(VirtualFormExtensions.ObjectToCaseSensitiveDictionary(HtmlAttributes));
            return button.ToString(TagRenderMode.Normal);
        }

    }
}
