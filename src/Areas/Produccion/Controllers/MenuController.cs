/*
 * Returns the plain index view for the production area, marked with the PRO-MENU permission
 * attribute.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class MenuController : Controller
    {
        [HasPermission("PRO-MENU")]
        public ActionResult Index()
        {
            return View();
        }
    }
}
