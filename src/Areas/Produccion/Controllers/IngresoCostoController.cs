/*
 * Returns the plain menu view; its only action carries the PRO-INGRESO_COSTO_MENU permission
 * attribute.
 */
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class IngresoCostoController : Controller
    {
        [HasPermission("PRO-INGRESO_COSTO_MENU")]
        public ActionResult Menu()
        {
            return View();
        }
    }
}
