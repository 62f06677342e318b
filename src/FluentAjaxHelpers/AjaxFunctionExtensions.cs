/*
 * Builds a client-side AJAX function manifest for a controller action found by reflection. It
 * resolves the controller name and the routed action name, and turns each action parameter into a
 * route value holding an "@name" placeholder. The routed URL and the parameter names then go into
 * an AjaxFunctionManifest with GET.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Web.Mvc;
using System.Web.Routing;

namespace EVVEVAN.Common.Web.Mvc.FluentAjaxHelpers
{
    public static class AjaxFunctionExtensions
    {
        public static AjaxManifest GenerateClientAjaxUrlFunctionFor<TController>(this HtmlHelper htmlHelper, string action)
            where TController: Controller
        {
           var controllerName = typeof(TController).Name;
           // Strips the last ten characters, e.g. "HomeController" becomes "Home"; a type name
           // shorter than that makes Substring throw.
           controllerName = controllerName.Substring(0, controllerName.Length - "Controller".Length);

           // GetMethod finds a public method by exact name; overloads make it throw
           // AmbiguousMatchException, and an unknown name gives null.
           var methodCall = typeof(TController).GetMethod(action);
           RouteValueDictionary routeValues = new RouteValueDictionary();
           routeValues.Add("Controller", controllerName);
           routeValues.Add("Action", GetTargetActionName(methodCall));

           var parameters = GetParameterNames(methodCall);

           foreach (var parm in parameters) {
                // A parameter named id, for example, gets the placeholder value "@id" in place of
                // a real value.
                routeValues.Add(parm, "@" + parm);
            }

           string url = htmlHelper.RouteCollection.GetVirtualPath(htmlHelper.ViewContext.RequestContext, routeValues).VirtualPath;


           return new AjaxFunctionManifest(url, HttpVerbs.Get, parameters);
        }

        /// <summary>
        /// Applies the action naming rules: non-actions are refused and an ActionName alias wins.
        /// On AsyncController types a trailing "Async" is dropped, so "LoadAsync" routes as "Load",
        /// and "Completed" methods are refused.
        /// </summary>
        private static string GetTargetActionName(MethodInfo methodInfo) {
            var actionName = methodInfo.Name;

            if (methodInfo.IsDefined(typeof(NonActionAttribute), true)) {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentUICulture, "Can't call a non action: {0}", actionName));
            }

            var aliasedActionAttribute = methodInfo.GetCustomAttributes(typeof(ActionNameAttribute), true).OfType<ActionNameAttribute>().FirstOrDefault();
            if (aliasedActionAttribute != null) {
                return aliasedActionAttribute.Name;
            }
            if (methodInfo.DeclaringType.IsSubclassOf(typeof(AsyncController))) {
                if (actionName.EndsWith("Async", StringComparison.OrdinalIgnoreCase)) {
                    return actionName.Substring(0, actionName.Length - "Async".Length);
                }
                if (actionName.EndsWith("Completed", StringComparison.OrdinalIgnoreCase)) {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentUICulture, "Can't call completed method: {0}", actionName));
                }
            }

            return actionName;
        }

        
        /// <summary>
        /// Names come in declaration order; the list is empty for a parameterless method.
        /// </summary>
        private static IEnumerable<string> GetParameterNames(MethodInfo call)
        {
            var parms = call.GetParameters();
            List<string> resultList = new List<string>();

            if (parms.Length > 0)
            {
                for (int i = 0; i < parms.Length; i++)
                {
                   resultList.Add(parms[i].Name);
                }
            }

            return resultList;
        }
    }
}
