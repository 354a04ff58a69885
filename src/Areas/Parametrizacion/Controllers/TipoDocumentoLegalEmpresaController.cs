/*
 * Serves list, create and edit screens for TipoDocumentoLegalEmpresa records through a
 * TipoDocumentoLegalEmpresaBl built from the session model. The GET actions return the list view,
 * an empty create form, or an edit form filled from a lookup by id. The POST actions validate the
 * bound model, call the business object only when it is valid, and turn the resulting transaction
 * state and message into JSON. A failed edit lookup answers with HTTP 500, while the list and save
 * actions report failures inside their JSON body.
 */
using BL.Gestion;
using BL.Parametrizacion;
using SelraVia.Areas.Parametrizacion.Models;
using PPE.Utils;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class TipoDocumentoLegalEmpresaController : Controller
    {
        private TipoDocumentoLegalEmpresaBl _tipoDocumentoLegalEmpBl;

        public TipoDocumentoLegalEmpresaController() {
            // The business object is built once per controller instance with the session model
            // available at that moment.
            _tipoDocumentoLegalEmpBl = new TipoDocumentoLegalEmpresaBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_EMPRESA_LISTAR")]
        public ActionResult Listar() {
            return View();
        }

        [HttpPost]
        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_EMPRESA_LISTAR")]
        public ActionResult Listar(RequestDT request) {
            var transacction = _tipoDocumentoLegalEmpBl.Listar<TipoDocumentoLegalEmpresaViewModel>(request);
            var response = new ResponseDT() { error = transacction.Message };
            // The early return sends only error; recordsTotal and data are filled just on success,
            // and error keeps Message then too.
            if (transacction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transacction.RecordsTotal;
            response.data = transacction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_EMPRESA_CREAR")]
        public ActionResult Crear() {
            // The create partial receives a new, empty view model and makes no business call.
            return PartialView(new CrearTipoDocumentoLegalEmpresaViewModel());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_EMPRESA_CREAR")]
        public ActionResult Crear(CrearTipoDocumentoLegalEmpresaViewModel model) {
            var response = new ResponseP();
            // Binding or validation errors skip Crear, leave state at ResponseP's default, and
            // send this fixed prompt.
            if (!ModelState.IsValid) response.message = "Debes diligenciar el formulario correctamente.";
            else {
                var transaccion = _tipoDocumentoLegalEmpBl.Crear(model);
                // Only TransactionState.Ok sets state to true; the business message is returned
                // either way.
                response.state = transaccion.State == TransactionState.Ok;
                response.message = transaccion.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_EMPRESA_EDITAR")]
        public ActionResult Editar(long id) {
            var transaccion = _tipoDocumentoLegalEmpBl.Consultar<EditarTipoDocumentoLegalEmpresaViewModel>(id);
            // Lookup failure ends the action with 500 and the business message, so the edit form
            // never renders without data.
            if (transaccion.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaccion.Message);
            // Because of the as cast, an unexpected Result type gives the view a null model rather
            // than throwing.
            var model = transaccion.Result as EditarTipoDocumentoLegalEmpresaViewModel;
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_EMPRESA_EDITAR")]
        public ActionResult Editar(EditarTipoDocumentoLegalEmpresaViewModel model) {
            var response = new ResponseP();
            // An invalid edit form is rejected here without calling Editar on the business object.
            if (!ModelState.IsValid) response.message = "Debes diligenciar el formulario correctamente.";
            else {
                var transaccion = _tipoDocumentoLegalEmpBl.Editar(model);
                response.state = transaccion.State == TransactionState.Ok;
                response.message = transaccion.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
