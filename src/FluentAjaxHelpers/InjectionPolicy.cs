namespace EVVEVAN.Common.Web.Mvc.FluentAjaxHelpers
{
    /// <summary>
    /// How a response goes into its AjaxContainer; stored by name.
    /// </summary>
    public enum InjectionPolicy
    {
        ReplaceInner
    }
}
