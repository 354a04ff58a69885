/*
 * Renders the Trafico reports menu view for authenticated users who pass the AuthorizeP check.
 */
using BL.Trafico;
using SelraVia.Areas.Trafico.Models;
using PPE.Utils;
using System.Web.Mvc;

namespace SelraVia.Areas.Trafico.Controllers
{
    [Authorize]
    [AuthorizeP]
    public class ReportesController : Controller
    {
        public ActionResult Menu()
        {
            return View();
        }
    }
}
