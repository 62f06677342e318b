/*
 * Checks that GenericViewEngine, given the DRViews locations, searches the controller's folder
 * before Shared and looks up the master after the view. A subclass answers FileExists from a fixed
 * list. A ControllerContext for the Shop/Index route makes Shop the controller folder.
 */
using System.Linq;
using System.Web.Mvc;
using EVVEVAN.Common.Web.Mvc.ViewEngines;
using EVVEVAN.Common.Web.Mvc.Views;
using Xunit;

namespace EVVEVAN.Common.Web.Mvc.Tests
{
    public class ViewEngineTests
    {
        /// <summary>
        /// The site's engine with the files it holds named, as BuildManager needs a running site.
        /// </summary>
        private class SiteViewEngine : GenericViewEngine
        {
            /// <summary>
            /// Exact virtual paths that count as existing; Contains compares strings ordinally, so
            /// case and the leading ~/ must match.
            /// </summary>
            private readonly string[] Files;

            public SiteViewEngine(params string[] files) : base(c => c.DRViews())
            {
                Files = files;
            }

            protected override bool FileExists(ControllerContext controllerContext, string virtualPath)
            {
                return Files.Contains(virtualPath);
            }
        }

        private static ControllerContext ShopContext()
        {
            return new ControllerContext(new SiteRequest("Shop/Index").RequestContext, new DRController());
        }

        [Fact]
        public void View_and_master_are_found_in_the_locations_for_the_controller()
        {
            // Shop/Index.ascx and Shared/Index.aspx both exist; the controller folder is searched
            // first, so the Shop control is chosen over the Shared page.
            var engine = new SiteViewEngine("~/Views/Shop/Index.ascx", "~/Views/Shared/Index.aspx", "~/Views/Shared/Site.master");

            var view = (WebFormView)engine.FindView(ShopContext(), "Index", "Site", false).View;

            Assert.Equal("~/Views/Shop/Index.ascx", view.ViewPath);
            Assert.Equal("~/Views/Shared/Site.master", view.MasterPath);
        }

        [Fact]
        public void A_missing_view_gives_every_location_searched()
        {
            // The plain engine finds nothing here, so every location is tried and reported: the
            // view as .aspx then .ascx in Shop then Shared, then the master in Shop then Shared.
            var result = new GenericViewEngine(c => c.DRViews()).FindView(ShopContext(), "Index", "Site", false);

            Assert.Null(result.View);
            Assert.Equal(new[]
                             {
                                 "~/Views/Shop/Index.aspx", "~/Views/Shop/Index.ascx", "~/Views/Shared/Index.aspx",
                                 "~/Views/Shared/Index.ascx", "~/Views/Shop/Site.master", "~/Views/Shared/Site.master"
                             }, result.SearchedLocations);
        }
    }
}
