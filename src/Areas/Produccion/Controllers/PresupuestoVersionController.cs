/*
 * Creates internal or external versions of a budget through two posts, each gated by its own
 * permission and the anti-forgery token. Each passes the budget id to the version business object
 * built from the session model and echoes its message and Ok state as JSON.
 */
using BL.Produccion;
using SelraVia.Areas.Produccion.Models;
using SelraVia.Helpers;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion.Controllers
{
    using PPE = PPE.Utils;
    [AuthorizeP]
    [Authorize]
    public class PresupuestoVersionController : Controller
    {
        private PresupuestoVersionBl _presupuestoVersionBl;

        public PresupuestoVersionController()
        {
            _presupuestoVersionBl = new PresupuestoVersionBl(Sesion.GetSesionModel());
        }

        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_VERSION_INTERNA_CREAR")]
        [ValidateAntiForgeryToken]
        public ActionResult CrearInterna(long presupuestoId)
        {
            // No model validation happens here; the budget id is passed straight through, and any
            // rule on it is left to the business layer.
            PPE.Transaction transaction = _presupuestoVersionBl.CrearInterna(presupuestoId);

            PPE.ResponseP response = new PPE.ResponseP()
            {
                message = transaction.Message,
                state = transaction.State == PPE.TransactionState.Ok,
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_VERSION_EXTERNA_CREAR")]
        [ValidateAntiForgeryToken]
        public ActionResult CrearExterna(long presupuestoId)
        {
            // Same flow as CrearInterna, differing only in the business call and the permission
            // required.
            PPE.Transaction transaction = _presupuestoVersionBl.CrearExterna(presupuestoId);

            PPE.ResponseP response = new PPE.ResponseP()
            {
                message = transaction.Message,
                state = transaction.State == PPE.TransactionState.Ok,
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
