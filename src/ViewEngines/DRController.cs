/*
 * A Controller subclass that adds no members.
 */
using System.Web.Mvc;

namespace EVVEVAN.Common.Web.Mvc.ViewEngines {
    public class DRController : Controller {
    }
}
