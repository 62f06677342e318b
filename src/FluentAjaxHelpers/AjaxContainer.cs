/*
 * Names the element that receives an AJAX response and how content is injected.
 */
namespace EVVEVAN.Common.Web.Mvc.FluentAjaxHelpers
{
    public class AjaxContainer
    {
        public string ContainerID { get; set; }
        public string InjectionPolicy { get; set; }
    }
}
