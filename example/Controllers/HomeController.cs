/*
 * Serves the site's home page, putting the text of the injected IGreeting into view data for the
 * Index view, and a Find action that echoes its two arguments as plain text.
 */
using System.Web.Mvc;
using EVVEVAN.Common.Web.Mvc.Attributes;
using EVVEVAN.Common.Web.Mvc.NSCacheFilters;
using EVVEVAN.Common.Web.Mvc.ViewEngines;

namespace Example
{
    public class HomeController : DRController
    {
        private readonly IGreeting _greeting;

        public HomeController(IGreeting greeting)
        {
            _greeting = greeting;
        }

        [Compress, NSCache(Duration = 60), TimeResult(true)]
        public ActionResult Index()
        {
            ViewData["Greeting"] = _greeting.Text;
            // The second argument names the master page, Site, which is searched for alongside the
            // view.
            return View("Index", "Site");
        }

        [NSNoCache]
        public ActionResult Find(int id, string name)
        {
            return Content("found " + id + " " + name);
        }
    }
}
