/*
 * An HTTP handler that serves a script file from disk as JavaScript after replacing every "~/" in
 * its text with the application's root path.
 */
using System;
using System.Web;
using System.IO;

namespace EVVEVAN.Common.Web.Mvc
{
    public class PathingPreprocessor : IHttpHandler
    {
        #region IHttpHandler Members

        public void ProcessRequest(HttpContext context)
        {
            var relativePath = context.Request.FilePath;
            var absPath = context.Server.MapPath(relativePath);
            string fileText;
            using (var reader = new StreamReader(absPath)) {
                // With ApplicationPath "/app", "~/Scripts/x.js" becomes "/app/Scripts/x.js"; with
                // "/" no extra slash is added, so it becomes "/Scripts/x.js".
                fileText = reader.ReadToEnd().Replace("~/", context.Request.ApplicationPath + (!context.Request.ApplicationPath.EndsWith("/") ? "/" : ""));
            }

            context.Response.ContentType = "text/javascript";
            context.Response.Write(fileText);

        }

        public bool IsReusable
        {
            // The handler keeps no per-request state, so one instance can serve many requests.
            get { return true; }
        }

        #endregion
    }
}
