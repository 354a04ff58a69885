/*
 * Serves list, create and edit screens for TipoRangoCantidad records by passing grid requests, ids
 * and bound form models to a TipoRangoCantidadBl created from the session model. The list and save
 * POST actions always answer with JSON, placing a business failure in the body, while the edit
 * form's GET returns HTTP 500 when the lookup fails. Saving runs only after ModelState validation
 * succeeds. Each action is tagged with a LISTAR, CREAR or EDITAR permission code.
 */
using BL.Parametrizacion;
using SelraVia.Areas.Parametrizacion.Models;
using PPE.Utils;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class TipoRangoCantidadController : Controller
    {
        private TipoRangoCantidadBl _TipoRangoCantidadBl;

        public TipoRangoCantidadController() {
            // Each controller instance gets its own business object, bound to the session model
            // read at construction.
            _TipoRangoCantidadBl = new TipoRangoCantidadBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-TIPO_RANGO_CANTIDAD_LISTAR")]
        public ActionResult Listar() {
            return View();
        }

        [HttpPost]
        [HasPermission("PAR-TIPO_RANGO_CANTIDAD_LISTAR")]
        public ActionResult Listar(RequestDT request) {
            var transacction = _TipoRangoCantidadBl.Listar<TipoRangoCantidadViewModel>(request);
            var response = new ResponseDT() { error = transacction.Message };
            // An Error transaction yields JSON with only error set; success adds recordsTotal and
            // data to the same object.
            if (transacction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transacction.RecordsTotal;
            response.data = transacction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-TIPO_RANGO_CANTIDAD_CREAR")]
        public ActionResult Crear() {
            // The create form needs no prior data, so an empty view model is passed straight to
            // the partial.
            return PartialView(new CrearTipoRangoCantidadViewModel());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_RANGO_CANTIDAD_CREAR")]
        public ActionResult Crear(CrearTipoRangoCantidadViewModel model) {
            var response = new ResponseP();
            // Validation failure short-circuits the save, so state keeps ResponseP's default and
            // this fixed message is sent.
            if (!ModelState.IsValid) response.message = "Debes diligenciar el formulario correctamente.";
            else {
                var transaccion = _TipoRangoCantidadBl.Crear(model);
                // state becomes true only for TransactionState.Ok; message carries the business
                // text in both cases.
                response.state = transaccion.State == TransactionState.Ok;
                response.message = transaccion.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-TIPO_RANGO_CANTIDAD_EDITAR")]
        public ActionResult Editar(long id) {
            var transaccion = _TipoRangoCantidadBl.Consultar<EditarTipoRangoCantidadViewModel>(id);
            // A failed lookup returns 500 with the transaction message and renders nothing.
            if (transaccion.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaccion.Message);
            // The as cast passes null to the view if Result is not an
            // EditarTipoRangoCantidadViewModel.
            var model = transaccion.Result as EditarTipoRangoCantidadViewModel;
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_RANGO_CANTIDAD_EDITAR")]
        public ActionResult Editar(EditarTipoRangoCantidadViewModel model) {
            var response = new ResponseP();
            // Editar on the business object runs only for a valid model; otherwise the fixed
            // prompt goes back.
            if (!ModelState.IsValid) response.message = "Debes diligenciar el formulario correctamente.";
            else {
                var transaccion = _TipoRangoCantidadBl.Editar(model);
                response.state = transaccion.State == TransactionState.Ok;
                response.message = transaccion.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
