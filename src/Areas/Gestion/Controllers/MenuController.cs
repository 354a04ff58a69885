/*
 * Renders the management area's landing view, guarded only by the class-level authorization
 * attributes.
 */
using System;
using System.Web.Mvc;
using PPE.Utils;
using SelraVia.Helpers;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP,Authorize]
    public class MenuController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }
    }
}
