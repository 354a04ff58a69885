/*
 * Renders the default view with no model; the class requires an authenticated user through
 * System.Web.Mvc.Authorize.
 */
using System.Web;
using System.Web.Mvc;
using PPE.Utils;
using BL.Gestion;
using SelraVia.Controllers;

namespace SelraVia.Areas.Gestion.Controllers
{
    [System.Web.Mvc.Authorize]
    [AuthorizeP]
    public class BancoLibroController : Controller
    {
        public ActionResult Listar(long id)
        {
            return View();
        }
    }
}
