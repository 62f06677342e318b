/*
 * Builds client-side AJAX descriptors (a bare JavaScript call, an anchor, or a virtual-form submit
 * button) for MVC views. Each public builder resolves a URL through the application's route table
 * from the supplied route values, then wraps it in an AjaxManifest subtype together with the HTTP
 * verb. Links and submit buttons always merge in simple values from the current request's route,
 * while the plain function does so only on request. The submit button also derives a list of
 * client element ids from the properties of the model value that the expression selects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Web.Mvc;
using System.Web.Routing;

namespace EVVEVAN.Common.Web.Mvc.FluentAjaxHelpers
{
    public static class FluentAjaxExtensions
    {
        /// <summary>
        /// Uses the supplied route values exactly as given, without merging in the current route's
        /// values.
        /// </summary>
        public static AjaxManifest GenerateAjaxJavaScriptFunction<TModel>(this HtmlHelper<TModel> htmlHelper, object routeValues)
        {
            return GenerateAjaxJavaScriptFunction(htmlHelper, routeValues, false);
        }

        public static AjaxManifest GenerateAjaxJavaScriptFunction<TModel>(this HtmlHelper<TModel> htmlHelper, object routeValues, bool consolidateRoute)
        {
            // With consolidateRoute false, only routeValues feed the route lookup, so any required
            // segment must be passed explicitly.
            var routeCollection = consolidateRoute ? ConsolidateRouteValues(routeValues, htmlHelper.ViewContext.RequestContext) : new RouteValueDictionary(routeValues);
            // GetVirtualPath returns null when no route matches, and reading VirtualPath then
            // throws.
            string linkUrl = htmlHelper.RouteCollection.GetVirtualPath(htmlHelper.ViewContext.RequestContext, routeCollection).VirtualPath;

            return new AjaxJavaScriptFunction(linkUrl, HttpVerbs.Get);
        }

        public static AjaxManifest LinkTo<TModel>(this HtmlHelper<TModel> htmlHelper, object routeValues, string linkText)
        {
            return LinkTo(htmlHelper, routeValues, linkText, null);
        }

        public static AjaxManifest LinkTo<TModel>(this HtmlHelper<TModel> htmlHelper, object routeValues, string linkText, object htmlAttributes)
        {
            // Links always inherit controller, action and other simple values from the current
            // request unless routeValues overrides them.
            var routeCollection = ConsolidateRouteValues(routeValues, htmlHelper.ViewContext.RequestContext);
            string linkUrl = htmlHelper.RouteCollection.GetVirtualPath(htmlHelper.ViewContext.RequestContext, routeCollection).VirtualPath;

            return new Link<TModel>(linkUrl, HttpVerbs.Get, linkText, htmlAttributes);
        }



        /// <summary>
        /// Render the object containing the form members
        /// WARNING: MUST BE WITHIN A VIRTUAL FORM
        /// </summary>
        public static AjaxManifest FormSubmitButtonFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, object routeValues, string linkText)
        {
            return FormSubmitButtonFor(htmlHelper, expression, routeValues, linkText, null);
        }

        /// <summary>
        /// Render the object containing the form members
        /// WARNING: MUST BE WITHIN A VIRTUAL FORM
        /// </summary>
        public static AjaxManifest FormSubmitButtonFor<TModel, TProperty>(this HtmlHelper<TModel> htmlHelper, Expression<Func<TModel, TProperty>> expression, object routeValues, string linkText, object htmlAttributes)
        {
            var routeCollection = ConsolidateRouteValues(routeValues, htmlHelper.ViewContext.RequestContext);
            string linkUrl = htmlHelper.RouteCollection.GetVirtualPath(htmlHelper.ViewContext.RequestContext, routeCollection).VirtualPath;

            // Evaluates the expression against the view's model to get the actual value, which may
            // be null.
            var property = ModelMetadata.FromLambdaExpression(expression, htmlHelper.ViewData).Model;
            var propertyExpressionText = ExpressionHelper.GetExpressionText(expression);
            var ajaxFormMembers = new List<string>();

            // The runtime type is preferred, so properties declared only on a derived type are
            // included; with a null value the declared TProperty is used instead.
            foreach (var child in (property != null ? property.GetType() : typeof(TProperty)).GetProperties())
            {
                // For the expression m => m.Address.Home and child Street, this gives
                // "Address_Home_Street"; for m => m the expression text is empty, so it gives
                // "Street".
                var propertyPath = (propertyExpressionText.Length > 0 ? propertyExpressionText.Replace('.', '_') + "_" : "") + child.Name;
                ajaxFormMembers.Add(propertyPath);
            }

            return new VirtualFormSubmitButton<TModel>(linkUrl, HttpVerbs.Post, linkText, htmlAttributes, ajaxFormMembers);
        }

        /// <summary>
        /// Explicit routeValues win over the current route. For current route {controller=Home,
        /// action=Index, id="5"} and routeValues {action="Edit"}, the result is {action=Edit,
        /// controller=Home, id="5"}.
        /// </summary>
        private static RouteValueDictionary ConsolidateRouteValues(object routeValues, RequestContext requestContext)
        {
            var mergedRouteCollection = new RouteValueDictionary(routeValues);
            foreach (var key in requestContext.RouteData.Values.Keys)
            {
                if (!mergedRouteCollection.ContainsKey(key))
                {
                    var value = requestContext.RouteData.Values[key];

                    // Route values of any other type, such as UrlParameter.Optional or complex
                    // objects, are not carried over.
                    if (value is string || value is int || value is bool)
                        mergedRouteCollection.Add(key, value);
                }
            }
            return mergedRouteCollection;
        }

        /// <summary>
        /// Ordinal key comparison keeps names that differ only in case as separate entries, and a
        /// null input yields an empty dictionary.
        /// </summary>
        public static Dictionary<string, object> ObjectToCaseSensitiveDictionary(object values)
        {
            var dictionary = new Dictionary<string, object>(StringComparer.Ordinal);
            if (values != null)
            {
                foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(values))
                {
                    dictionary[prop.Name] = prop.GetValue(values);
                }
            }
            return dictionary;
        }
    }
}
