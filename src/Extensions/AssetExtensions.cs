/*
 * Builds URLs for static files under /assets and asks the same host, through a custom HTTP method,
 * whether each one redirects elsewhere. The answer, or a marker meaning none, is cached for 30
 * seconds per absolute URL, so repeated calls within that window send no request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Mvc;
using System.Web;

namespace EVVEVAN.Common.Web.Mvc.Extensions
{
    public static class AssetExtensions
    {
        /// <summary>
        /// Cache marker meaning no redirect, since null cannot be stored in the ASP.NET cache.
        /// </summary>
        private const string URL_INVALID = "__invalid";

        public static string Asset(this UrlHelper helper, string asset)
        {
            // Empty segments are dropped, e.g. "/img//logo.png" becomes "/assets/img/logo.png".
            List<string> parts = asset.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
            parts.Insert(0, "assets");
            string relativePath = "/" + String.Join("/", parts);
            return GetRedirectedUrlFor(helper.RequestContext.HttpContext, relativePath) ?? relativePath;
        }

        private static string GetRedirectedUrlFor(HttpContextBase context, string relativePath)
        {
            // Keeps the scheme, host, port and query of the current request but replaces the path.
            UriBuilder builder = new UriBuilder(context.Request.Url);
            builder.Path = relativePath;
            string absoluteUrl = builder.ToString();
            string cacheKey = "asset-path-" + absoluteUrl;
            object cachedUrl = context.Cache.Get(cacheKey);
            if (cachedUrl is string)
            {
                string cachedUrlString = cachedUrl.ToString();
                return cachedUrlString != URL_INVALID
                           ? cachedUrlString
                           : null;
            }

            string resultUrl;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(absoluteUrl);
            request.Method = "XEXCHANGEREDIRECT";
            // Redirects are not followed, so the Location header is read from this response
            // itself.
            request.AllowAutoRedirect = false;

            try
            {
                using (WebResponse response = request.GetResponse())
                {
                    resultUrl = response.Headers["Location"];
                }
            }
            catch (WebException ex)
            {
                // An error response counts as no redirect, and that result is cached as well.
                if (ex.Response != null)
                    ex.Response.Close();
                resultUrl = null;
            }

            context.Cache.Insert(cacheKey, resultUrl ?? URL_INVALID, null, DateTime.Now.AddSeconds(30),
                                 System.Web.Caching.Cache.NoSlidingExpiration);
            return resultUrl;
        }

    }
}
