/*
 * Renders the Trafico area menu view for authenticated users who hold the TRA-MENU permission.
 */
using System.Web.Mvc;

namespace SelraVia.Areas.Trafico.Controllers
{
    [Authorize]
    [AuthorizeP]
    public class MenuController : Controller
    {
        [HasPermission("TRA-MENU")]
        public ActionResult Index()
        {
            return View();
        }
    }
}
