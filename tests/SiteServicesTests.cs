/*
 * Exercises the site services against SiteRequest: Asset URL lookup against a host on a free local
 * port, the script and file writers, client IP detection, and the StructureMap controller factory
 * and dependency resolver. The types at the top give the container one controller it can build
 * from the request context and one it cannot, and one service it is told about and one it is not.
 * ObjectFactory.Container is static, so registrations made here stay for later tests in the
 * process.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web.Mvc;
using System.Web.Routing;
using EVVEVAN.Common.Web.Mvc.Extensions;
using EVVEVAN.Common.Web.Mvc.ScriptExtensions;
using EVVEVAN.Common.Web.Mvc.Util;
using StructureMap;
using Xunit;

namespace EVVEVAN.Common.Web.Mvc.Tests
{
    public interface IClock
    {
    }

    public interface ILedgerStore
    {
    }

    public class SystemClock : IClock
    {
    }

    /// <summary>
    /// Its only constructor takes a RequestContext, so it can be built only if the factory passes
    /// the request context in.
    /// </summary>
    public class ReportController : Controller
    {
        public readonly RequestContext Context;

        public ReportController(RequestContext context)
        {
            Context = context;
        }
    }

    public class LedgerController : Controller
    {
        public readonly ILedgerStore Store;

        /// <summary>
        /// The parameterless constructor lets MVC's own factory build it when the container cannot
        /// supply an ILedgerStore.
        /// </summary>
        public LedgerController()
        {
        }

        public LedgerController(ILedgerStore store)
        {
            Store = store;
        }
    }

    public class SiteServicesTests
    {
        /// <summary>
        /// The factory as MVC calls it once it has found the controller's type in the site's bin.
        /// </summary>
        private class SiteControllerFactory : StructureMapControllerFactory
        {
            /// <summary>
            /// Exposes the protected GetControllerInstance so a test can pass a controller type
            /// directly.
            /// </summary>
            public IController Create(RequestContext requestContext, Type controllerType)
            {
                return GetControllerInstance(requestContext, controllerType);
            }
        }

        /// <summary>
        /// Binding port 0 lets the system choose a free port. It is read and released, so nothing
        /// listens there until a test starts a host.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void Asset_is_served_from_the_local_assets_folder_when_the_host_does_not_redirect()
        {
            // Nothing listens on the port, so Asset falls back to the local assets folder, and the
            // doubled slash in css//site.css is collapsed.
            var url = new SiteRequest("Home/Index") { Port = FreePort() }.Url;

            Assert.Equal("/assets/css/site.css", url.Asset("css//site.css"));
        }

        [Fact]
        public void Asset_takes_the_location_the_host_answers_and_caches_both_answers()
        {
            var port = FreePort();
            var host = new HttpListener();
            host.Prefixes.Add("http://127.0.0.1:" + port + "/");
            host.Start();
            var asked = 0;
            new Thread(() =>
                           {
                               // The loop runs until host.Close makes GetContext throw. The thread
                               // is a background one, so it cannot hold the process open.
                               try
                               {
                                   while (true)
                                   {
                                       var context = host.GetContext();
                                       asked++;
                                       var redirects = context.Request.HttpMethod == "XEXCHANGEREDIRECT" && context.Request.Url.AbsolutePath == "/assets/img/logo.png";
                                       context.Response.StatusCode = redirects ? 302 : 404;
                                       if (redirects)
                                           context.Response.RedirectLocation = "http://cdn.test/logo.png";
                                       context.Response.Close();
                                   }
                               }
                               catch (Exception)
                               {
                                   // the host is closed
                               }
                           }) { IsBackground = true }.Start();
            var url = new SiteRequest("Home/Index") { Port = port }.Url;

            // Two passes over two assets. Only the first pass reaches the host, once per asset, so
            // asked ending at 2 shows that both the redirect and the 404 answers were cached.
            for (var i = 0; i < 2; i++)
            {
                Assert.Equal("http://cdn.test/logo.png", url.Asset("img/logo.png"));
                Assert.Equal("/assets/css/site.css", url.Asset("css/site.css"));
            }
            Assert.Equal(2, asked);
            host.Close();
        }

        [Fact]
        public void Pathing_preprocessor_serves_the_script_with_the_application_path()
        {
            // Written under Root, which MapPath maps /app/script.js onto.
            File.WriteAllText(Path.Combine(SiteRequest.Root, "script.js"), "load('~/img/a.png');");
            var request = new SiteRequest("script.js");

            // ProcessRequest writes into the response, and End flushes it so the rewritten body
            // and Content-Type can be read. Here ~ becomes /app.
            new PathingPreprocessor().ProcessRequest(request.Context);

            Assert.Equal("load('/app/img/a.png');", request.End());
            Assert.Equal("text/javascript", request.ResponseHeaders["Content-Type"]);
        }

        [Fact]
        public void Write_file_content_writes_the_file_into_the_response()
        {
            File.WriteAllText(Path.Combine(SiteRequest.Root, "note.txt"), "<p>note</p>");
            var request = new SiteRequest("Home/Index");

            // The file goes into the response itself, not the helper's view writer, so End returns
            // it.
            request.Html<object>(null).WriteFileContent("~/note.txt");

            Assert.Equal("<p>note</p>", request.End());
        }

        [Fact]
        public void Client_ip_is_the_proxy_header_else_the_host_address()
        {
            // X-Client-IP takes precedence over the remote address. Without it, the worker
            // request's remote address is used.
            Assert.Equal("10.1.2.3", new SiteRequest("Home/Index", "", "X-Client-IP: 10.1.2.3").HttpContext.GetClientIp());
            Assert.Equal("192.168.0.9", new SiteRequest("Home/Index") { RemoteAddress = "192.168.0.9" }.HttpContext.GetClientIp());
        }

        [Fact]
        public void Client_ip_gives_ipv6_loopback_as_127_0_0_1()
        {
            // The IPv6 loopback ::1 is reported as 127.0.0.1.
            Assert.Equal("127.0.0.1", new SiteRequest("Home/Index") { RemoteAddress = "::1" }.HttpContext.GetClientIp());
        }

        [Fact]
        public void Controllers_come_from_the_container_with_the_request_context()
        {
            var requestContext = new SiteRequest("Report/Index").RequestContext;

            // The factory must hand the very same RequestContext instance to the constructor.
            var controller = (ReportController)new SiteControllerFactory().Create(requestContext, typeof(ReportController));

            Assert.Same(requestContext, controller.Context);
        }

        [Fact]
        public void A_controller_the_container_cannot_build_comes_from_MVCs_factory()
        {
            var requestContext = new SiteRequest("Ledger/Index").RequestContext;

            // The container has no ILedgerStore, so MVC's own factory builds the controller, and
            // the parameterless constructor leaves Store null.
            var controller = (LedgerController)new SiteControllerFactory().Create(requestContext, typeof(LedgerController));

            Assert.Null(controller.Store);
        }

        [Fact]
        public void Dependency_resolver_answers_from_the_container()
        {
            // Registers on the static container, so the registration remains for other tests.
            ObjectFactory.Container.Configure(x => x.For<IClock>().Use<SystemClock>());
            DependencyResolver.SetResolver(new StructureMapDependancyResolver(ObjectFactory.Container));

            Assert.IsType<SystemClock>(DependencyResolver.Current.GetService<IClock>());
            // ILedgerStore was never registered, so the resolver returns null rather than
            // throwing.
            Assert.Null(DependencyResolver.Current.GetService<ILedgerStore>());
        }
    }
}
