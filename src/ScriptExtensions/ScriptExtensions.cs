/*
 * An HtmlHelper extension that copies a file's text, found from an app-relative path, straight
 * into the view's response.
 */
using System.IO;
using System.Web;
using System.Web.Mvc;

namespace EVVEVAN.Common.Web.Mvc.ScriptExtensions
{
    public static class ScriptExtensions
    {
        /// <summary>
        /// Writes the file contents to the response
        /// </summary>
        public static void WriteFileContent(this HtmlHelper helper, string fileLocation)
        {
            var fileAbsolutePath = helper.ViewContext.HttpContext.Server.MapPath(fileLocation);

            using (var reader = File.OpenText(fileAbsolutePath))
                helper.ViewContext.HttpContext.Response.Write(reader.ReadToEnd());
        }
    }
}
