/*
 * Serves list, create and edit screens for TipoDocumentoLegalCliente records. Each action hands
 * its grid request, id or bound form model to a TipoDocumentoLegalClienteBl created from the
 * session model in the constructor. The list POST answers in the grid JSON shape with error,
 * recordsTotal and data, and the create and edit POSTs answer with a ResponseP holding state and
 * message. The edit form's GET is the only place a business failure becomes an HTTP 500; elsewhere
 * failures are reported inside an HTTP 200 JSON body.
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
    public class TipoDocumentoLegalClienteController : Controller
    {
        private TipoDocumentoLegalClienteBl _tipoDocumentoLegalClienteBl;

        public TipoDocumentoLegalClienteController() {
            // Created per controller instance, so the session model is read when the controller is
            // constructed.
            _tipoDocumentoLegalClienteBl = new TipoDocumentoLegalClienteBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_CLIENTE_LISTAR")]
        public ActionResult Listar() {
            return View();
        }

        [HttpPost]
        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_CLIENTE_LISTAR")]
        public ActionResult Listar(RequestDT request) {
            var transacction = _tipoDocumentoLegalClienteBl.Listar<TipoDocumentoLegalClienteViewModel>(request);
            var response = new ResponseDT() { error = transacction.Message };
            // Failure returns early with error filled; the success path adds the row count and
            // rows to the same response.
            if (transacction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transacction.RecordsTotal;
            response.data = transacction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_CLIENTE_CREAR")]
        public ActionResult Crear() {
            // A fresh view model is enough for the create form, since nothing needs loading first.
            return PartialView(new CrearTipoDocumentoLegalClienteViewModel());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_CLIENTE_CREAR")]
        public ActionResult Crear(CrearTipoDocumentoLegalClienteViewModel model) {
            var response = new ResponseP();
            // An invalid ModelState means the business layer is skipped and only the fixed prompt
            // is returned.
            if (!ModelState.IsValid) response.message = "Debes diligenciar el formulario correctamente.";
            else {
                var transaccion = _tipoDocumentoLegalClienteBl.Crear(model);
                // state reflects only TransactionState.Ok; message passes through whatever the
                // business layer wrote.
                response.state = transaccion.State == TransactionState.Ok;
                response.message = transaccion.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_CLIENTE_EDITAR")]
        public ActionResult Editar(long id) {
            var transaccion = _tipoDocumentoLegalClienteBl.Consultar<EditarTipoDocumentoLegalClienteViewModel>(id);
            // If the lookup fails, the partial is not rendered and the client receives 500 with
            // the transaction message.
            if (transaccion.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaccion.Message);
            // The as cast yields null instead of an exception when Result is not this view-model
            // type.
            var model = transaccion.Result as EditarTipoDocumentoLegalClienteViewModel;
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_CLIENTE_EDITAR")]
        public ActionResult Editar(EditarTipoDocumentoLegalClienteViewModel model) {
            var response = new ResponseP();
            // The same validation gate as creation: the business call runs only for a valid model.
            if (!ModelState.IsValid) response.message = "Debes diligenciar el formulario correctamente.";
            else {
                var transaccion = _tipoDocumentoLegalClienteBl.Editar(model);
                // The client reads state to decide success and message for the text to show.
                response.state = transaccion.State == TransactionState.Ok;
                response.message = transaccion.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
