/*
 * Checks GenerateClientAjaxUrlFunctionFor against a sample AsyncController. The generated
 * JavaScript is run in Node to see the URL it builds from real arguments, and RequestUrl shows
 * which MVC action name it targets.
 */
using System;
using System.Diagnostics;
using System.Web.Mvc;
using EVVEVAN.Common.Web.Mvc.FluentAjaxHelpers;
using Xunit;

namespace EVVEVAN.Common.Web.Mvc.Tests
{
    public class AjaxFunctionTests
    {
        /// <summary>
        /// Covers each way MVC names an action: plain, renamed by ActionName, the Async half of an
        /// async pair, and excluded by NonAction.
        /// </summary>
        public class ShopController : AsyncController
        {
            public ActionResult Edit(int id, string name) { return null; }

            [ActionName("find")]
            public ActionResult Search(string term) { return null; }

            public void ListAsync(int page) { }

            [NonAction]
            public void Helper() { }
        }

        [Fact]
        public void Client_url_function_fills_the_arguments_into_the_action_url()
        {
            var html = new SiteRequest("Shop/Index").Html<object>(null);

            var function = html.GenerateClientAjaxUrlFunctionFor<ShopController>("Edit").ToString();

            // The id fills the route segment, and the space and ampersand in the name come out as
            // %20 and %26.
            Assert.Equal("/app/Shop/Edit/5?name=a%20%26b", RunNode("console.log((" + function + ")(5, 'a &b'))"));
        }

        [Fact]
        public void Client_url_function_takes_the_name_that_MVC_routes_to()
        {
            var html = new SiteRequest("Shop/Index").Html<object>(null);

            // Without arguments, each parameter appears as @ plus its name, escaped as %40.
            Assert.Equal("/app/Shop/find?term=%40term", html.GenerateClientAjaxUrlFunctionFor<ShopController>("Search").RequestUrl);
            Assert.Equal("/app/Shop/List?page=%40page", html.GenerateClientAjaxUrlFunctionFor<ShopController>("ListAsync").RequestUrl);
            Assert.Throws<InvalidOperationException>(() => html.GenerateClientAjaxUrlFunctionFor<ShopController>("Helper"));
        }

        /// <summary>
        /// Needs node on the PATH. Closing standard input ends the script, so node runs it and
        /// exits, and its trimmed output is returned.
        /// </summary>
        private static string RunNode(string script)
        {
            var node = Process.Start(new ProcessStartInfo("node")
                                         {
                                             UseShellExecute = false,
                                             RedirectStandardInput = true,
                                             RedirectStandardOutput = true
                                         });
            node.StandardInput.Write(script);
            node.StandardInput.Close();
            var output = node.StandardOutput.ReadToEnd().Trim();
            node.WaitForExit();
            return output;
        }
    }
}
