/*
 * Manages the legal documents attached to a client: it shows a list page, returns list rows as
 * JSON, downloads a stored file, shows and handles an upload form, and deletes a record. Each
 * action calls a business-layer object that returns a Transaction with State, Message and Result,
 * then turns it into an HTTP 500, a JSON response or a view. Both Crear actions look up the
 * client's country to load the document types offered for that country.
 */
using BL.Gestion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models.ClienteDocumentoLegal;
using SelraVia.Helpers;
using System.Collections.Generic;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    [Authorize]
    [AuthorizeP]
    public class ClienteDocumentosLegalesController : Controller
    {
        /// <summary>
        /// Created in the constructor with the session model, so every action's document operation
        /// runs with the current user's session data.
        /// </summary>
        private ClienteDocumentoLegalBl _documentosBl;
        public ClienteDocumentosLegalesController()
        {
            _documentosBl = new ClienteDocumentoLegalBl(Sesion.GetSesionModel());
        }
        
        [HttpGet]
        public ActionResult Listar(long id)
        {
            // The client id goes to the view so that the page's later requests can include it.
            ViewBag.Id = id;
            return View();
        }

        [HttpPost]
        public ActionResult Listar(RequestDT request, long id)
        {
            var Transaction = _documentosBl.ListarPorCliente<ClienteDocumentoLegalViewModel>(id, request);
            // The message is copied before the state is checked, so a successful response still
            // carries the business layer's message in its error field.
            var response = new ResponseDT { error = Transaction.Message };
            // Failures become a 500 status with the message as its description, not a JSON body.
            if (Transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, Transaction.Message);
            else
            {
                response.recordsTotal = Transaction.RecordsTotal;
                response.data = Transaction.Result;
            }
                
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        public ActionResult DownloadFile(long id)
        {
            var Transaction = _documentosBl.ConsultarDocumento<ArchivoModel>(id);
            var archivo = Transaction.Result as ArchivoModel;
            // Passing a file name to File makes the browser offer the content as a download under
            // that name.
            return File(archivo.FileContent, archivo.FileContentType, archivo.FileName);
        }

        [HttpGet]
        public ActionResult Crear(long id)
        {
            var clienteBl = new ClienteBl();
            // The client's country id is the Result and is unboxed as a long below; it decides
            // which document types are listed.
            var Transaction = clienteBl.ConsultarPais<long>(id);

            if (Transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, Transaction.Message);

            var paisId = (long)Transaction.Result;
            var tipoDocumentoBl = new BL.Parametrizacion.TipoDocumentoLegalBl();
            Transaction = tipoDocumentoBl.ListarOpcionesPorPais<SelectListItem>(paisId);

            if (Transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, Transaction.Message);

            var model = new RegistroClienteDocumentoLegalViewModel()
            {
                ClienteId = id,
                TiposDocumento = (List<SelectListItem>)Transaction.Result,
            };
            ViewBag.Id = id;
            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Crear(RegistroClienteDocumentoLegalViewModel model)
        {
            var response = new ResponseP();
            var Transaction = new Transaction();
            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                // Any file type is accepted, up to the size given by PesoPermitido.UnaMegaByte; a
                // rejected upload sets the response message and skips the save.
                Transaction = Archivo.CargarArchivo(model.Documento, new List<Archivo.TipoArchivoPermitido>() { Archivo.TipoArchivoPermitido.Todos }, (int)Archivo.PesoPermitido.UnaMegaByte);
                if (Transaction.State == TransactionState.Error)
                    response.message = Transaction.Message;
                else
                {
                    // The loaded file is attached to the model so that Crear receives its contents
                    // together with the form fields.
                    model.DocumentoModel = (ArchivoModel)Transaction.Result;
                    Transaction = _documentosBl.Crear(model);
                    response.state = Transaction.State == TransactionState.Ok;
                    response.message = Transaction.Message;
                }
            }
            // The outcome is stored as a model error under the key "Success" or "Error", so the
            // view can tell a saved record from a failure.
            ModelState.AddModelError(response.state ? "Success" : "Error", response.message);

            // The options are loaded again because a posted form does not send back its select
            // list items; the view is shown again whatever the outcome.
            var clienteBl = new ClienteBl();
            Transaction = clienteBl.ConsultarPais<long>(model.ClienteId);

            if (Transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, Transaction.Message);

            var paisId = (long)Transaction.Result;
            var tipoDocumentoBl = new BL.Parametrizacion.TipoDocumentoLegalBl();
            Transaction = tipoDocumentoBl.ListarOpcionesPorPais<SelectListItem>(paisId);

            if (Transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, Transaction.Message);

            model.TiposDocumento = (List<SelectListItem>)Transaction.Result;
            ViewBag.Id = model.Id;
            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult EliminarDocumento(long id)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                // The delete result becomes JSON with a state flag and message, so the caller can
                // update the page without reloading it.
                var Transaction = _documentosBl.RemoverRegistro(id);
                response.state = Transaction.State == TransactionState.Ok;
                response.message = Transaction.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
