/*
 * Fluent step that sets where a manifest's response is injected. Without a policy it uses
 * ReplaceInner, stores the enum name, and returns the same manifest for chaining.
 */
using System.Web.Mvc;

namespace EVVEVAN.Common.Web.Mvc.FluentAjaxHelpers
{
    public static class AjaxInjectionExtensions
    {
        public static AjaxManifest InjectInto(this AjaxManifest ajaxManifest, string containerId)
        {
            return InjectInto(ajaxManifest, containerId, InjectionPolicy.ReplaceInner);
        }

        public static AjaxManifest InjectInto(this AjaxManifest ajaxManifest, string containerId, InjectionPolicy injectionPolicy)
        {
            ajaxManifest.RecipientContainer = new AjaxContainer{ContainerID = containerId, InjectionPolicy = injectionPolicy.ToString()};
            return ajaxManifest;
        }

    }
}
