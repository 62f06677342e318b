namespace EVVEVAN.Common.Web.Mvc.AjaxExtensions
{
    /// <summary>
    /// Where the process loader shows; serialized by name.
    /// </summary>
    public enum ProcessLoaderOrientation
    {
        Top
    }
}
