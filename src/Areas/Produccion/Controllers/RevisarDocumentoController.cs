/*
 * Backs document review in production. It lists pending documents and a history of reviewed ones
 * for an id and date range, and it approves or rejects a document. Each action calls
 * RevisarDocumentoBl, built from the session model, and wraps the result in JSON: ResponseDT for
 * paged lists and ResponseP for the approve, reject and all-documents calls. The reject form
 * itself comes from a parameterless GET that returns a partial view.
 */
using BL.Produccion;
using SelraVia.Areas.Produccion.Models;
using PPE.Utils;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class RevisarDocumentoController : Controller
    {
        private RevisarDocumentoBl _revisarDocumentoBl;

        public RevisarDocumentoController()
        {
            _revisarDocumentoBl = new RevisarDocumentoBl(Sesion.GetSesionModel());
        }

        [HttpPost]
        [HasPermission("PRO-REVISAR_DOCUMENTO_LISTAR")]
        public ActionResult ListarDocumento(long id, string fechaDesde, string fechaHasta, RequestDT request)
        {
            var model = new ListarRevisarDocumentoViewModel();
            // fechaDesde and fechaHasta go through as raw strings, and the controller neither
            // parses nor checks them.
            var transaction = _revisarDocumentoBl.ListarDocumento<ListarRevisarDocumentoViewModel>(id, fechaDesde, fechaHasta, request);
            var response = new ResponseDT()
            {
                error = transaction.Message
            };
            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);

        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-REVISAR_DOCUMENTO_APROBAR")]
        public ActionResult AprobarDocumento(AprobarDocumentoViewModel model)
        {
            // state is true only on Ok. data is added only when the state isn't Error, so a failed
            // approval returns just the message.
            var transaction = _revisarDocumentoBl.AprobarDocumento<AprobarDocumentoViewModel.Documento>(model);
            var response = new ResponseP() { message = transaction.Message, state = transaction.State == TransactionState.Ok };
            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);

        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-REVISAR_DOCUMENTO_RECHAZAR")]
        public ActionResult RechazarDocumento(RechazarDocumentoViewModel model)
        {
            // Rejection mirrors approval, with the same response shape and the nested
            // RechazarDocumentoViewModel.Documento as type argument.
            var transaction = _revisarDocumentoBl.RechazarDocumento<RechazarDocumentoViewModel.Documento>(model);
            var response = new ResponseP() { message = transaction.Message, state = transaction.State == TransactionState.Ok };
            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);

        }

        [HttpPost]
        [HasPermission("PRO-REVISAR_DOCUMENTO_LISTAR")]
        public ActionResult ListarHistoricoDocumento(long id,long? estado ,string fechaDesde, string fechaHasta, RequestDT request)
        {
            // estado is optional, and a null is passed through to the business layer unchanged.
            var transaction = _revisarDocumentoBl.ListarHistoricoDocumento<ListarHistoricoDocumentoRevisadoViewModel>(id,estado, fechaDesde, fechaHasta, request);
            var response = new ResponseDT()
            {
                error = transaction.Message
            };
            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// GET counterpart of the reject post, rendering the form without a model.
        /// </summary>
        [HasPermission("PRO-REVISAR_DOCUMENTO_RECHAZAR")]
        public ActionResult RechazarDocumento()
        {
            return PartialView();
        }


        [HttpPost]
        [HasPermission("PRO-REVISAR_DOCUMENTO_CONSULTAR")]
        public ActionResult ConsultarTodosDocumentos()
        {
            // There is no error branch here: data is set whatever the state, so on failure the
            // client gets state false with the message and whatever Result holds.
            var transaction = _revisarDocumentoBl.ListarTodosDocumentos<ListarTodoRevisarDocumentoViewModel>();
            var response = new ResponseP { message = transaction.Message, state = transaction.State == TransactionState.Ok, data = transaction.Result };
            return Json(response, JsonRequestBehavior.AllowGet);

        }
    }
}
