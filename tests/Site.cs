/*
 * Hosts MVC in-process. The static constructor sets the application's virtual and physical roots
 * in the AppDomain and maps the default route once. Each SiteRequest then builds an HttpContext
 * over itself and makes it current. Request headers come from the constructor list, response
 * headers and body are captured by the Send overrides, and End flushes so the capture is complete.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using EVVEVAN.Common.Web.Mvc.ViewEngines;

namespace EVVEVAN.Common.Web.Mvc.Tests
{
    /// <summary>
    /// One request to a site at /app, as ASP.NET hands it on: a real HttpContext over a worker
    /// request that keeps the response's headers and bytes, routed by the default MVC route.
    /// </summary>
    public class SiteRequest : SimpleWorkerRequest
    {
        /// <summary>
        /// The site's physical folder under the temp directory. Files written here are reachable as
        /// /app paths through MapPath.
        /// </summary>
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "evvevan-site");

        static SiteRequest()
        {
            Directory.CreateDirectory(Root);
            // HttpRuntime reads these two values as the application's virtual path and physical
            // folder when it runs outside IIS.
            AppDomain.CurrentDomain.SetData(".appVPath", "/app");
            AppDomain.CurrentDomain.SetData(".appPath", Root);
            // A static constructor runs once per AppDomain, so the route is added once however
            // many requests are made.
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
                                       new { controller = "Home", action = "Index", id = UrlParameter.Optional });
        }

        private readonly string[][] Headers;
        public string RemoteAddress = "127.0.0.1";
        public int Port = 80;
        public readonly NameValueCollection ResponseHeaders = new NameValueCollection();
        public readonly MemoryStream Body = new MemoryStream();
        public readonly HttpContext Context;

        /// <param name="headers">"Name: value" each</param>
        public SiteRequest(string page, string query = "", params string[] headers)
            : base("/app", Root, page, query, TextWriter.Null)
        {
            // Splits at the first ": " only, so a value may itself contain ": ".
            Headers = headers.Select(h => h.Split(new[] { ": " }, 2, StringSplitOptions.None)).ToArray();
            Context = new HttpContext(this);
            // Each new request replaces HttpContext.Current, so code that reads the static context
            // sees the latest request.
            System.Web.HttpContext.Current = Context;
        }

        public HttpContextBase HttpContext
        {
            get { return new HttpContextWrapper(Context); }
        }

        public RequestContext RequestContext
        {
            // Route data is matched anew on each call against the page path. For example,
            // Shop/Index gives controller Shop and action Index.
            get { return new RequestContext(HttpContext, RouteTable.Routes.GetRouteData(HttpContext)); }
        }

        public HtmlHelper<TModel> Html<TModel>(TModel model)
        {
            var controllerContext = new ControllerContext(RequestContext, new DRController());
            // The same ViewDataDictionary goes to the view context and to the ViewPage, so the
            // helper sees one model through either.
            var viewData = new ViewDataDictionary<TModel>(model);
            var viewContext = new ViewContext(controllerContext, new WebFormView(controllerContext, "~/View.aspx"), viewData,
                                              new TempDataDictionary(), new StringWriter());
            return new HtmlHelper<TModel>(viewContext, new ViewPage { ViewData = viewData }, RouteTable.Routes);
        }

        public UrlHelper Url
        {
            get { return new UrlHelper(RequestContext, RouteTable.Routes); }
        }

        /// <summary>
        /// Runs the action through MVC's controller and invoker, filters included, then End.
        /// </summary>
        public string Run(IController controller)
        {
            controller.Execute(RequestContext);
            return End();
        }

        /// <summary>
        /// Ends the response as ASP.NET does at the end of a request, and gives its body.
        /// </summary>
        public string End()
        {
            // HttpResponse's non-public Flush(bool) with true is the final flush ASP.NET runs at
            // request end. It pushes headers through the SendKnown and SendUnknown overrides and
            // the body through SendResponseFromMemory.
            typeof(HttpResponse).GetMethod("Flush", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(bool) }, null)
                .Invoke(Context.Response, new object[] { true });
            // The body is decoded as UTF-8. Compressed responses are read from Body directly
            // instead.
            return Encoding.UTF8.GetString(Body.ToArray());
        }

        public override string GetKnownRequestHeader(int index)
        {
            // Known headers are looked up by their standard name in the same list as the unknown
            // ones.
            return Header(GetKnownRequestHeaderName(index));
        }

        public override string GetUnknownRequestHeader(string name)
        {
            return Header(name);
        }

        public override string[][] GetUnknownRequestHeaders()
        {
            // Only names outside the known set are reported here, so no header is seen twice.
            return Headers.Where(h => GetKnownRequestHeaderIndex(h[0]) < 0).ToArray();
        }

        private string Header(string name)
        {
            // The first match wins, compared without regard to case.
            return Headers.Where(h => string.Equals(h[0], name, StringComparison.OrdinalIgnoreCase)).Select(h => h[1]).FirstOrDefault();
        }

        public override string GetRemoteAddress()
        {
            return RemoteAddress;
        }

        public override int GetLocalPort()
        {
            return Port;
        }

        public override string MapPath(string virtualPath)
        {
            // Drops the /app prefix and joins the rest onto Root, so /app/note.txt maps to
            // note.txt under Root. Expects paths that start with /app.
            return Path.Combine(Root, virtualPath.Substring("/app".Length).TrimStart('/'));
        }

        public override void SendKnownResponseHeader(int index, string value)
        {
            ResponseHeaders.Add(GetKnownResponseHeaderName(index), value);
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            ResponseHeaders.Add(name, value);
        }

        public override void SendResponseFromMemory(byte[] data, int length)
        {
            Body.Write(data, 0, length);
        }
    }
}
