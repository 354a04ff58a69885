/*
 * Renders the approvals menu view for authenticated users who hold the approval-menu permission.
 */
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class AprobacionController : Controller
    {
        [HasPermission("PRO-APROBACION_MENU")]
        public ActionResult Menu()
        {
            return View();
        }
    }
}
