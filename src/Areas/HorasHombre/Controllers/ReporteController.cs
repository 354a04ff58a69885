/*
 * Serves the hours-report menu page: Menu reads the signed-in user's id from the session, answers
 * 404 when there is none, and otherwise builds a ReporteViewModel with that id and the company
 * logo looked up through the report business layer.
 */
using BLReporte = BL.HorasHombre.ReporteBl;
using SelraVia.Areas.HorasHombre.Models;
using SelraVia.Areas.Parametrizacion.Models;

using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.HorasHombre.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class ReporteController : Controller
    {
        private BLReporte _ReporteBl;

        public ReporteController()
        {
            _ReporteBl = new BLReporte();
        }

        [HasPermission("HOH-REPORTES")]
        public ActionResult Menu()
        {
            var UsuarioId = Sesion.GetId();

            if (UsuarioId == null)
            {
                // Without a session user id no logo can be looked up, so no view is built.
                return new HttpStatusCodeResult(404);
            }

            ReporteViewModel modelo = new ReporteViewModel
            {
                UsuarioId = UsuarioId.Value
            };

            var empresa = _ReporteBl.Logo<MenuViewModel>(UsuarioId.Value);
            modelo.Logo = empresa.Result.Logo;
            return View(modelo);
        }
    }
}
