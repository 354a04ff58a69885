/*
 * Handles the document-sending screens and returns their grid data as JSON. Grid requests go to
 * EnviarDocumentoBl, and its transaction result becomes a ResponseDT holding the message, the
 * record total and the rows. When the transaction is in an error state, the response carries only
 * the message. Sending documents is followed by a notification mail built from the send result,
 * and the history view is a partial with its dropdown lists already filled.
 */
using BL.General;
using BL.Produccion;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;
using SelraVia.Helpers;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class EnviarDocumentoController : Controller
    {
        #region Atributos

        /// <summary>
        /// Created once per controller instance from the current session model, so every action
        /// uses the session read at construction.
        /// </summary>
        private EnviarDocumentoBl _enviarDocumentoBl;
        private List<SelectListItem> ListaTipoFiltro;
        #endregion

        #region Constructores
        public EnviarDocumentoController()
        {
            _enviarDocumentoBl = new EnviarDocumentoBl(Sesion.GetSesionModel());
            // A fixed two-item filter list, rebuilt for each controller instance and passed to the
            // history partial view.
            ListaTipoFiltro = new List<SelectListItem>
            {
                new SelectListItem { Value = "1", Text = "NUMERO DE ANTICIPO" },
                new SelectListItem { Value = "2", Text = "ESTADO" }
            };

        }

        #endregion


        [HttpPost]
        public ActionResult ListarDocumento(long id, string parametro, RequestDT request)
        {
            var vista = new ListarFacturaViewModel();

            var result = _enviarDocumentoBl.ListarDocumento<ListarDocumentoViewModel>(id, parametro, request);
            var response = new ResponseDT
            {
                error = result.Message
            };
            // On error, recordsTotal and data keep their defaults, so the client gets only the
            // error text.
            if (result.State == TransactionState.Error)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            response.recordsTotal = result.RecordsTotal;
            response.data = result.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Takes no verb attribute, so it accepts any HTTP verb; id is stored as the purchase order
        /// id on the view model.
        /// </summary>
        public ActionResult VerHistoricoAnticipoDocumento(long id)
        {
            var vista = new ListarAnticipoEnvioDocumentoViewModel();
            vista.OrdenCompraId = id;

            var stateBl = new AnticipoBl();
            var result = stateBl.ListarEstadosAnticipos<SelectListItem>();
            vista.ListaEstado = result.Result;

            vista.ListaTipoFiltro = ListaTipoFiltro;

            return PartialView(vista);
        }

        [HttpPost]
        public ActionResult EnviarDocumento(EnviarDocumentoViewModel model)
        {


            //envio el documento
            var result = _enviarDocumentoBl.EnviarDocumento<EnviarDocumentoViewModel.Documento>(model);

            var response = new ResponseP
            {
                message = result.Message,
                state = result.State == TransactionState.Ok
            };

            // The body uses the send's record count: a RecordsTotal of 3 gives "TIENE 3 DOCUMENTOS
            // POR REVISAR".
            string titulo = "NUEVOS DOCUMENTOS POR REVISAR";
            string mensaje = $"TIENE {result.RecordsTotal} DOCUMENTOS POR REVISAR";


            // Reassigning result makes the check and data below refer to the mail call, while
            // response.message and state still describe the send.
            result = Mail.Enviar(titulo, mensaje, result.Result);


            if (result.State == TransactionState.Error)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            response.data = result.Result;
            return Json(response, JsonRequestBehavior.AllowGet);

        }

        [HttpPost]
        public ActionResult ListarHistoricoDocumento(long id, long? estado, RequestDT request)
        {
            // estado is nullable and is passed to the business layer unchanged.
            var transaction = _enviarDocumentoBl.ListarHistoricoDocumento<ListarHistoricoDocumentoViewModel>(id, estado, request);

            var response = new ResponseDT
            {
                error = transaction.Message
            };

            if (transaction.State == TransactionState.Error)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }







    }
}
