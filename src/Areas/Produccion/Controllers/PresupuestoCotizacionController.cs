/*
 * Exposes one post that turns a quotation into a budget, handing all work to the business object
 * built from the session model and returning its outcome as JSON.
 */
using BL.Gestion;
using BL.Parametrizacion;
using BL.Produccion;
using BL.Trafico;
using SelraVia.Areas.Produccion.Models;
using SelraVia.Helpers;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion.Controllers
{
    using PPE = PPE.Utils;
    [AuthorizeP]
    [Authorize]
    public class PresupuestoCotizacionController : Controller
    {
        private PresupuestoCotizacionBl _presupuestoCotizacionBl;

        public PresupuestoCotizacionController()
        {
            _presupuestoCotizacionBl = new PresupuestoCotizacionBl(Sesion.GetSesionModel());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ConvertirEnPresupuesto(PresupuestoCotizacionConvertirEnPresupuestoViewModel model)
        {
            PPE.ResponseP response = new PPE.ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // Only a valid model reaches the business layer; state is true only when the
                // conversion returns Ok, and message carries its text either way.
                PPE.Transaction transaction = _presupuestoCotizacionBl.ConvertirEnPresupuesto(model);
                response.message = transaction.Message;
                response.state = transaction.State == PPE.TransactionState.Ok;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
