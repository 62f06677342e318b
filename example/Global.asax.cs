/*
 * Starts the example site. It maps the default route and replaces the view engines with one built
 * from the DRViews locations. It registers Greeting as the IGreeting the StructureMap container
 * hands out, and lets that container build controllers and answer MVC's service lookups. Last, it
 * initializes VersionHelper from version.json in the site root and from the site's own assembly.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using EVVEVAN.Common.Web.Mvc.Util;
using EVVEVAN.Common.Web.Mvc.ViewEngines;
using EVVEVAN.Common.Web.Mvc.Views;
using StructureMap;

namespace Example
{
    public interface IGreeting
    {
        string Text { get; }
    }

    public class Greeting : IGreeting
    {
        public string Text
        {
            get { return "Hello from the container"; }
        }
    }

    /// <summary>
    /// Joins the library to the site: its view engine, StructureMap wiring and version stamp.
    /// </summary>
    public class MvcApplication : HttpApplication
    {
        protected void Application_Start()
        {
            RouteTable.Routes.MapRoute("Default", "{controller}/{action}/{id}",
                                       new { controller = "Home", action = "Index", id = UrlParameter.Optional });

            // Clearing first leaves the GenericViewEngine as the only engine, so MVC probes none
            // of its built-in view locations.
            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new GenericViewEngine(c => c.DRViews()));

            ObjectFactory.Container.Configure(x => x.For<IGreeting>().Use<Greeting>());
            ControllerBuilder.Current.SetControllerFactory(new StructureMapControllerFactory());
            DependencyResolver.SetResolver(new StructureMapDependancyResolver(ObjectFactory.Container));

            VersionHelper.Initialize(Server.MapPath("~/version.json"), typeof(MvcApplication).Assembly);
        }
    }
}
