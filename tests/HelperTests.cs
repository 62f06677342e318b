/*
 * Renders each Ajax and form helper with an HtmlHelper for a request to Shop/Index and compares
 * the markup or JavaScript produced. The Order, Person and Shipment models give the form button
 * nested properties to expand into field names.
 */
using System.Web.Mvc;
using EVVEVAN.Common.Web.Mvc.AjaxExtensions;
using EVVEVAN.Common.Web.Mvc.FluentAjaxHelpers;
using Xunit;

namespace EVVEVAN.Common.Web.Mvc.Tests
{
    public class HelperTests
    {
        public class Order
        {
            public Person Buyer { get; set; }
        }

        public class Person
        {
            public string First { get; set; }
            public string Last { get; set; }
        }

        public class Shipment
        {
            public Order Order { get; set; }
        }

        /// <summary>
        /// Route data comes from Shop/Index, so helpers that reuse the current route take the Shop
        /// controller.
        /// </summary>
        private static HtmlHelper<Order> Html()
        {
            return new SiteRequest("Shop/Index").Html(new Order { Buyer = new Person() });
        }

        [Fact]
        public void Ajax_link_sends_the_route_url_target_and_parameters()
        {
            var html = Html();

            // The onclick carries JSON for AjaxManager.send, attribute-encoded so quotes become
            // &quot;. The link text is HTML-encoded, and parameters and processLoader are null
            // when not given.
            Assert.Equal("<a class=\"x\" href=\"javascript:void(0);\" onclick=\"DRMVCCommon.AjaxManager.send([{&quot;virtualUrl&quot;:&quot;/app/Shop/Edit/5&quot;," +
                         "&quot;targetElement&quot;:&quot;box&quot;,&quot;parameters&quot;:null,&quot;processLoader&quot;:null}], $(this));\">A &amp; B</a>",
                         html.AjaxLink("A & B", "box", new { controller = "Shop", action = "Edit", id = 5 }, new { @class = "x" }));
            // The fifth argument appears as the parameters object.
            Assert.Contains("&quot;parameters&quot;:{&quot;page&quot;:2}",
                            html.AjaxLink("A", "box", new { controller = "Shop", action = "Edit", id = 5 }, null, new { page = 2 }));
        }

        [Fact]
        public void Ajax_url_fills_in_the_current_route_and_virtual_url_does_not()
        {
            var html = Html();

            // AjaxUrl keeps the current controller, Shop. GetVirtualUrl uses only the given
            // values, so the controller falls back to the route default, Home.
            Assert.Equal("/app/Shop/Edit", html.AjaxUrl(new { action = "Edit" }));
            Assert.Equal("/app/Home/Edit", html.GetVirtualUrl(new { action = "Edit" }));
        }

        [Fact]
        public void Virtual_form_submit_link_names_the_form_members()
        {
            // The member names passed after the route values end the call as a JSON array.
            Assert.Equal("<a href=\"javascript:void(0);\" onclick=\"DRMVCCommon.AjaxManager.virtualFormSubmit($(this), &quot;/app/Shop/Save&quot;, " +
                         "&quot;box&quot;, [&quot;first&quot;,&quot;last&quot;]);\">Save &amp; close</a>",
                         Html().DRVirtualFormSubmitLink("Save & close", "box", new { action = "Save" }, null, "first", "last"));
        }

        [Fact]
        public void Ajax_function_injects_into_the_container_and_activates_the_loader()
        {
            // InjectInto sets the container with the ReplaceInner policy, written by name, and
            // ActivatesLoader sets ProcessLoaderID. RequestMethod defaults to Get, and ToString
            // gives the call unencoded.
            Assert.Equal("DRMvcIntegration.AjaxManager.performRequest({\"RequestUrl\":\"/app/Shop/Save\",\"RequestMethod\":\"Get\"," +
                         "\"RecipientContainer\":{\"ContainerID\":\"box\",\"InjectionPolicy\":\"ReplaceInner\"},\"ProcessLoaderID\":\"spin\"},$(this))",
                         Html().GenerateAjaxJavaScriptFunction(new { action = "Save" }).InjectInto("box").ActivatesLoader("spin").ToString());
        }

        [Fact]
        public void Link_to_renders_an_anchor_that_performs_the_request()
        {
            // LinkTo sets no container, so RecipientContainer is null and the whole call is
            // attribute-encoded.
            Assert.Equal("<a class=\"x\" href=\"javascript:void(0);\" onclick=\"DRMvcIntegration.AjaxManager.performRequest({&quot;RequestUrl&quot;:" +
                         "&quot;/app/Shop/Edit&quot;,&quot;RequestMethod&quot;:&quot;Get&quot;,&quot;RecipientContainer&quot;:null," +
                         "&quot;ProcessLoaderID&quot;:null},$(this))\">Edit &amp; view</a>",
                         Html().LinkTo(new { action = "Edit" }, "Edit & view", new { @class = "x" }).ToString());
        }

        [Fact]
        public void Form_submit_button_lists_each_property_of_the_model_value()
        {
            var button = Html().FormSubmitButtonFor(m => m.Buyer, new { action = "Save" }, "Save").ToString();

            // Members are named by their path joined with underscores: the Buyer property's First
            // and Last give Buyer_First and Buyer_Last. The form is sent with Post.
            Assert.StartsWith("<input onclick=\"DRMvcIntegration.AjaxManager.virtualFormSubmit({&quot;FormMembers&quot;:[&quot;Buyer_First&quot;,&quot;Buyer_Last&quot;]," +
                              "&quot;RequestUrl&quot;:&quot;/app/Shop/Save&quot;,&quot;RequestMethod&quot;:&quot;Post&quot;", button);
            Assert.EndsWith(" type=\"button\" value=\"Save\"></input>", button);
            // A null Buyer gives the same names, so the members come from the property's type, not
            // its value.
            Assert.Contains("[&quot;Buyer_First&quot;,&quot;Buyer_Last&quot;]",
                            new SiteRequest("Shop/Index").Html(new Order()).FormSubmitButtonFor(m => m.Buyer, new { action = "Save" }, "Save").ToString());
            // A longer expression adds each step, so Order.Buyer gives Order_Buyer_First.
            Assert.Contains("[&quot;Order_Buyer_First&quot;,&quot;Order_Buyer_Last&quot;]",
                            new SiteRequest("Shop/Index").Html(new Shipment { Order = new Order { Buyer = new Person() } })
                                .FormSubmitButtonFor(m => m.Order.Buyer, new { action = "Save" }, "Save").ToString());
        }

        [Fact]
        public void Virtual_form_is_a_div_with_the_attributes()
        {
            // Only the opening div is returned, with the virtualForm class and the given
            // attributes. The first argument does not appear in it.
            Assert.Equal("<div class=\"virtualForm\" id=\"f\">", Html().BeginVirtualForm("p", new { id = "f" }));
            Assert.Equal("</div>", Html().EndVirtualForm());
        }
    }
}
