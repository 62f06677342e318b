/*
 * Writes a trace table of REST client calls after the result has rendered, and offers a static
 * lookup of the request's Items, where such calls are logged.
 */
using System.Collections;
using System.Collections.Generic;

using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace EVVEVAN.Common.Web.Mvc.Attributes
{
    /// <summary>
    /// When the query string of a local request has trace=on, appends a log of the REST client calls
    /// to the rendered output.
    /// </summary>
    public class RESTClientTraceAttribute : ActionFilterAttribute
    {
        public override void OnResultExecuted(ResultExecutedContext filterContext)
        {
            base.OnResultExecuted(filterContext);

            // Both conditions are required, so remote requests never see the trace even with
            // trace=on.
            if (filterContext.HttpContext.Request.QueryString["trace"] == "on" && filterContext.HttpContext.Request.IsLocal)
            {
                if (filterContext.HttpContext.Items.Contains("RESTClientLog"))
                {
                    HttpResponseBase response = filterContext.HttpContext.Response;
                    // Entries must be dictionaries with StatusCode, DurationInMS, Url and Message
                    // keys; a missing key throws.
                    var logs =
                        filterContext.HttpContext.Items["RESTClientLog"] as List<Dictionary<string, object>>;

                    if (logs != null && logs.Any())
                    {
                        response.Write("\n<pre style=\"font-family: Courier, monospace\">\n");

                        foreach (Dictionary<string, object> log in logs)
                        {
                            // With status 200 and a duration of 42, the line begins "200
                            // 42ms", the duration right-aligned in five characters.
                            response.Write(string.Format("{0:###}  {1,5}ms  {2} [{3}]\n", log["StatusCode"],
                                                         log["DurationInMS"], HttpUtility.HtmlEncode(log["Url"]), HttpUtility.HtmlEncode(log["Message"])));
                        }

                        // The cast unboxes, so DurationInMS must be stored as a long; an int value
                        // throws InvalidCastException.
                        response.Write("Total: " + logs.Sum(x => (long) x["DurationInMS"]) + "ms\n");
                        response.Write("</pre>\n");
                    }
                }
            }
        }

        /// <summary>
        /// Returns Items only when trace=on, with no IsLocal check. Otherwise it returns null,
        /// including when reading the current context throws.
        /// </summary>
        public static IDictionary GetItemsDictionaryIfQueryStringContainsTrace()
        {
            try
            {
                if (HttpContext.Current.Request.QueryString["trace"] == "on")
                {
                    return HttpContext.Current.Items;
                }
            }
            catch (System.Exception)
            {
            }
            return null;
        }
    }
}
