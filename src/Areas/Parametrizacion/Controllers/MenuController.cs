/*
 * Serves the parameterization menu page as a plain view, gated by the PAR-MENU permission and the
 * two authorization attributes.
 */
using BL.Parametrizacion;
using SelraVia.Areas.Parametrizacion.Models;
using System;
using System.Web;
using System.Web.Mvc;

using BL.General;
using PPE.Utils;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class MenuController : Controller
    {
        [HasPermission("PAR-MENU")]
        public ActionResult Index()
        {
            return View();
        }
    }
}
