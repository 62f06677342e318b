using System.Web;

using System.IO.Compression;
using System.Web.Mvc;
using System.Web.UI;

namespace EVVEVAN.Common.Web.Mvc.Attributes
{
    /// <summary>
    /// Compresses the response with gzip, else deflate, when the request's Accept-Encoding
    /// accepts it; otherwise the response is left as it is.
    /// </summary>
    public class CompressAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            string acceptEncoding = (filterContext.HttpContext.Request.Headers["Accept-Encoding"] ?? "").ToLowerInvariant();
            HttpResponseBase response = filterContext.HttpContext.Response;

            if (acceptEncoding.Contains("gzip"))
            {
                response.Filter = new GZipStream(response.Filter, CompressionMode.Compress);
                response.AppendHeader("Content-Encoding", "gzip");
            }
            else if (acceptEncoding.Contains("deflate"))
            {
                response.Filter = new DeflateStream(response.Filter, CompressionMode.Compress);
                response.AppendHeader("Content-Encoding", "deflate");
            }
        }
    }
}
