/*
 * Runs each filter attribute through a real MVC execution via SiteRequest and reads back the
 * response headers and body the worker request captured. PagesController has one action per
 * attribute. TimeResultCache is read through static methods and keeps entries between tests, so
 * each timing test uses controller and action names no other test here records.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Web.Mvc;
using EVVEVAN.Common.Web.Mvc.Attributes;
using EVVEVAN.Common.Web.Mvc.NSCacheFilters;
using Xunit;

namespace EVVEVAN.Common.Web.Mvc.Tests
{
    public class FilterTests
    {
        public class PagesController : Controller
        {
            [Compress]
            public ActionResult Compressed() { return Content("compressed page"); }

            [InternalComponent]
            public ActionResult Internal() { return Content("internal page"); }

            [RESTClientTrace]
            public ActionResult Traced()
            {
                // Null when this request gets no trace, in which case the action just returns its
                // page.
                var items = RESTClientTraceAttribute.GetItemsDictionaryIfQueryStringContainsTrace();
                if (items != null)
                {
                    // StatusCode, DurationInMS, Url and Message are the values the trace output
                    // prints. 120 plus 5 gives the 125ms total expected below.
                    items["RESTClientLog"] = new List<Dictionary<string, object>>
                                                 {
                                                     new Dictionary<string, object> { { "StatusCode", 200 }, { "DurationInMS", 120L }, { "Url", "/api/a" }, { "Message", "OK" } },
                                                     new Dictionary<string, object> { { "StatusCode", 404 }, { "DurationInMS", 5L }, { "Url", "/api/b?page=2&size=5" }, { "Message", "Not Found" } }
                                                 };
                }
                return Content("page");
            }

            [TimeResult(true)]
            public ActionResult Timed() { Thread.Sleep(20); return Content("timed"); }

            [NSCache(Duration = 60)]
            public ActionResult Public() { return Content(""); }

            [NSNoCache]
            public ActionResult NoCache() { return Content(""); }

            [NSPrivateCache]
            public ActionResult Private() { return Content(""); }
        }

        /// <summary>
        /// Each header is given as "Name: value", and the page is routed to the Pages controller.
        /// </summary>
        private static SiteRequest Request(string action, string query = "", params string[] headers)
        {
            return new SiteRequest("Pages/" + action, query, headers);
        }

        /// <summary>
        /// Copies the captured body bytes and inflates them as gzip or as raw deflate.
        /// </summary>
        private static string Decompress(SiteRequest request, bool gzip)
        {
            var body = new MemoryStream(request.Body.ToArray());
            Stream stream = gzip ? new GZipStream(body, CompressionMode.Decompress) : (Stream)new DeflateStream(body, CompressionMode.Decompress);
            return new StreamReader(stream).ReadToEnd();
        }

        [Fact]
        public void Compress_gzips_the_response_for_a_client_that_accepts_it()
        {
            var request = Request("Compressed", "", "Accept-Encoding: gzip, deflate");
            request.Run(new PagesController());

            // gzip is chosen when the client offers both gzip and deflate.
            Assert.Equal("gzip", request.ResponseHeaders["Content-Encoding"]);
            Assert.Equal("compressed page", Decompress(request, true));
        }

        [Fact]
        public void Compress_falls_back_to_deflate_and_leaves_other_clients_alone()
        {
            var deflate = Request("Compressed", "", "Accept-Encoding: deflate");
            deflate.Run(new PagesController());
            // No Accept-Encoding header is sent, so the body stays plain and no Content-Encoding
            // is set.
            var plain = Request("Compressed");

            Assert.Equal("compressed page", plain.Run(new PagesController()));
            Assert.Null(plain.ResponseHeaders["Content-Encoding"]);
            Assert.Equal("deflate", deflate.ResponseHeaders["Content-Encoding"]);
            Assert.Equal("compressed page", Decompress(deflate, false));
        }

        [Fact]
        public void Internal_component_refuses_a_request_that_came_through_a_proxy()
        {
            // X-Client-IP marks a proxied request. The filter answers with an empty body and the
            // refusal header instead of running the action.
            var request = Request("Internal", "", "X-Client-IP: 10.1.2.3");

            Assert.Equal("", request.Run(new PagesController()));
            Assert.Equal("NOT-ALLOWED", request.ResponseHeaders["X-EVVEVAN-Request-Refused"]);
        }

        [Fact]
        public void Internal_component_runs_the_action_for_a_direct_request()
        {
            var request = Request("Internal");

            Assert.Equal("internal page", request.Run(new PagesController()));
            Assert.Null(request.ResponseHeaders["X-EVVEVAN-Request-Refused"]);
        }

        [Fact]
        public void Trace_on_writes_the_rest_calls_and_their_total_after_the_page()
        {
            // Each line holds the status, the duration right-aligned to six characters plus ms,
            // the HTML-encoded URL and the message in brackets. For example, 5 becomes "     5ms"
            // and & becomes &amp;.
            Assert.Equal("page\n<pre style=\"font-family: Courier, monospace\">\n" +
                         "200    120ms  /api/a [OK]\n404      5ms  /api/b?page=2&amp;size=5 [Not Found]\nTotal: 125ms\n</pre>\n",
                         Request("Traced", "trace=on").Run(new PagesController()));
        }

        [Fact]
        public void Without_trace_on_or_from_another_machine_nothing_is_written()
        {
            Assert.Equal("page", Request("Traced", "trace=off").Run(new PagesController()));
            // Same trace=on query but from a non-loopback remote address, so nothing is appended.
            Assert.Equal("page", new SiteRequest("Pages/Traced", "trace=on") { RemoteAddress = "192.168.0.9" }.Run(new PagesController()));
        }

        [Fact]
        public void Time_result_records_the_action_under_its_controller()
        {
            Request("Timed").Run(new PagesController());

            // Names are recorded lower-cased: Pages/Timed appears as pages and timed.
            var timing = TimeResultCache.GetAll().Single(t => t.ControllerName == "pages" && t.ActionName == "timed");
            // The action sleeps 20 ms, so at least 15 must be recorded.
            Assert.True(timing.MinTotalMilliseconds >= 15);
            // A count of 1 holds only while no other test runs Pages/Timed.
            Assert.Equal(1, timing.Occurrences);
        }

        [Fact]
        public void Time_result_times_overlapping_requests_apart()
        {
            var attribute = new TimeResultAttribute(true);
            var first = Request("Overlapped").RequestContext;

            // Starts timing Overlapped, then starts Other 20 ms later before Overlapped ends. A
            // start time shared by the attribute instead of kept per request would measure
            // Overlapped from Other's start and give close to zero.
            attribute.OnActionExecuting(new ActionExecutingContext { RequestContext = first });
            Thread.Sleep(20);
            attribute.OnActionExecuting(new ActionExecutingContext { RequestContext = Request("Other").RequestContext });
            attribute.OnActionExecuted(new ActionExecutedContext { RequestContext = first });

            Assert.True(TimeResultCache.GetAll().Single(t => t.ActionName == "overlapped").MinTotalMilliseconds >= 15);
        }

        [Fact]
        public void Time_result_cache_keeps_running_statistics_per_action()
        {
            // For stats/a the three samples give an average of (100+300+50)/3 = 150, a minimum of
            // 50 and a maximum of 300. stats/b is a separate entry.
            TimeResultCache.AddTimeResult(100, "stats", "a");
            TimeResultCache.AddTimeResult(300, "stats", "a");
            TimeResultCache.AddTimeResult(50, "stats", "a");
            TimeResultCache.AddTimeResult(7, "stats", "b");

            var timings = TimeResultCache.GetAll().Where(t => t.ControllerName == "stats").OrderBy(t => t.ActionName).ToList();
            Assert.Equal(new[] { "a", "b" }, timings.Select(t => t.ActionName));
            Assert.Equal(150, timings[0].AverageMilliseconds);
            Assert.Equal(50, timings[0].MinTotalMilliseconds);
            Assert.Equal(300, timings[0].MaxTotalMilliseconds);
            Assert.Equal(3, timings[0].Occurrences);
        }

        [Fact]
        public void Cache_attributes_set_the_cache_headers()
        {
            var pub = Request("Public");
            pub.Run(new PagesController());
            var noCache = Request("NoCache");
            noCache.Run(new PagesController());
            var priv = Request("Private");
            priv.Run(new PagesController());

            // Duration = 60 turns into max-age=60. Public and private caching both set Expires,
            // and NSNoCache sends no-cache.
            Assert.Equal("public, max-age=60", pub.ResponseHeaders["Cache-Control"]);
            Assert.NotNull(pub.ResponseHeaders["Expires"]);
            Assert.Equal("no-cache", noCache.ResponseHeaders["Cache-Control"]);
            Assert.Equal("private", priv.ResponseHeaders["Cache-Control"]);
            Assert.NotNull(priv.ResponseHeaders["Expires"]);
        }
    }
}
