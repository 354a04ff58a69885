/*
 * Serves the pages and AJAX endpoints for an employee's documents (listing, PDF upload on create
 * and edit, download and delete), each behind a permission code. Every action delegates to one
 * EmpleadoDocumentoBl instance and reads the State and Message of the transaction it returns. Form
 * pages also need the legal document type options from TipoDocumentoLegalEmpleadoBl, which are
 * fetched again before every render, so a failure there turns any form response into a 500. Form
 * outcomes are shown by adding the business message to ModelState under an "Error" or "Success"
 * key.
 */
namespace SelraVia.Areas.Gestion.Controllers
{
    using System.Web.Mvc;
    using BL.Gestion;
    using PPE.Utils;
    using Models;
    using Helpers;
    using BL.Parametrizacion;

    [AuthorizeP]
    [Authorize]
    public class EmpleadoDocumentoController : Controller
    {
        /// <summary>
        /// Created once per controller instance and shared by every action of that instance.
        /// </summary>
        private EmpleadoDocumentoBl _empleadoDocumentoBl;

        public EmpleadoDocumentoController()
        {
            _empleadoDocumentoBl = new EmpleadoDocumentoBl();
        }

        /// <summary>
        /// Renders only the empty list page with the employee id; the rows arrive later through the
        /// POST overload below.
        /// </summary>
        [HasPermission("GES-EMPLEADO_DOCUMENTO_LISTAR")]
        public ActionResult Listar(long id)
        {
            var model = new ListarEmpleadoDocumentoViewModel()
            {
                EmpleadoId = id
            };
            return View(model);
        }

        [HttpPost]
        [HasPermission("GES-EMPLEADO_DOCUMENTO_LISTAR")]
        public ActionResult Listar(long? id, RequestDT request)
        {
            // The id is nullable so a request without it gets a 404 instead of reaching the
            // business layer.
            if (id is null)
                return new HttpStatusCodeResult(404);

            var tr = _empleadoDocumentoBl.Listar<EmpleadoDocumentoViewModel>(id.Value, request);
            // The message is copied even on success, so the caller always receives whatever text
            // the transaction carried.
            var response = new ResponseDT() { error = tr.Message };

            if (tr.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            // Totals and rows are filled only when the query did not fail, so an error response
            // has an empty grid plus the message.
            response.recordsTotal = tr.RecordsTotal;
            response.data = tr.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-EMPLEADO_DOCUMENTO_CREAR")]
        public ActionResult Crear(long id)
        {
            var model = new CrearEmpleadoDocumentoViewModel()
            {
                EmpleadoId = id
            };
            // If the options cannot be loaded, the form is not shown at all and a 500 with the
            // business message is returned.
            TipoDocumentoLegalEmpleadoBl tipoDocumentoLegalEmpleadoBl = new TipoDocumentoLegalEmpleadoBl();
            var tr = tipoDocumentoLegalEmpleadoBl.ListarOpciones<SelectListItem>();
            if (tr.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, tr.Message);

            model.DocumentosLegales = tr.Result;
            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPLEADO_DOCUMENTO_CREAR")]
        public ActionResult Crear(CrearEmpleadoDocumentoViewModel model)
        {
            if (!ModelState.IsValid)
            {
                // With an invalid form, no file is read and nothing is saved; the view is rendered
                // again with this message.
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            }
            else
            {
                // Accepts only PDF uploads within the UnaMegaByte size limit; a rejected file
                // leaves its message in ModelState and stops the save.
                var trFile = Archivo.CargarArchivo(model.Documento, Archivo.TipoArchivoPermitido.Pdf, (int)Archivo.PesoPermitido.UnaMegaByte);
                if (trFile.State == TransactionState.Error)
                    ModelState.AddModelError("Error", trFile.Message);
                else
                {
                    model.DocumentoModel = trFile.Result;

                    var tr = _empleadoDocumentoBl.Crear(model);
                    // The ModelState key records the outcome, so a successful save is reported
                    // through the same error collection as a failure.
                    string state = tr.State == TransactionState.Error ? "Error" : "Success";
                    ModelState.AddModelError(state, tr.Message);
                }
            }

            // The options are loaded again on every path, whether or not the save ran, because the
            // view needs them to render the form.
            var tipoDocumentoLegalEmpleadoBl = new TipoDocumentoLegalEmpleadoBl();
            var tipoDocumentos = tipoDocumentoLegalEmpleadoBl.ListarOpciones<SelectListItem>();
            if (tipoDocumentos.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, tipoDocumentos.Message);

            model.DocumentosLegales = tipoDocumentos.Result;
            return View(model);
        }

        [HasPermission("GES-EMPLEADO_DOCUMENTO_EDITAR")]
        public ActionResult Editar(long id)
        {
            var model = new EditarEmpleadoDocumentoViewModel();
            TipoDocumentoLegalEmpleadoBl tipoDocumentoLegalEmpleadoBl = new TipoDocumentoLegalEmpleadoBl();

          // If the document cannot be loaded, the blank model is rendered without options or an
          // error message.
          var tr= _empleadoDocumentoBl.ConsultarDetalle<EditarEmpleadoDocumentoViewModel>(id);
            if (tr.State == TransactionState.Error)
                return View(model);

            model = tr.Result;

            tr = tipoDocumentoLegalEmpleadoBl.ListarOpciones<SelectListItem>();
            if (tr.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, tr.Message);

            model.DocumentosLegales = tr.Result;
            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPLEADO_DOCUMENTO_EDITAR")]
        public ActionResult Editar(EditarEmpleadoDocumentoViewModel model)
        {
            // Starts as an empty Transaction because the variable is reused for the upload, the
            // save and the options query.
            var tr = new Transaction();
            bool success = true;
            if (!ModelState.IsValid)
            {
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            }
            else
            {
                // The file is optional when editing: it is validated only if one was uploaded,
                // otherwise Editar runs without a DocumentoModel assigned here.
                if(model.Documento != null)
                {
                    tr = Archivo.CargarArchivo(model.Documento, Archivo.TipoArchivoPermitido.Pdf, (int)Archivo.PesoPermitido.UnaMegaByte);
                    if (tr.State == TransactionState.Error){
                        success = false;
                        ModelState.AddModelError("Error", tr.Message);
                    }
                    else{
                        model.DocumentoModel = tr.Result;
                    }
                }

                // False only when a new upload was rejected, which keeps the record from being
                // saved with a file that failed validation.
                if (success)
                {
                    tr = _empleadoDocumentoBl.Editar(model);
                    string state = tr.State == TransactionState.Error ? "Error" : "Success";
                    ModelState.AddModelError(state, tr.Message);
                }
            }

            TipoDocumentoLegalEmpleadoBl tipoDocumentoLegalEmpleadoBl = new TipoDocumentoLegalEmpleadoBl();
            tr = tipoDocumentoLegalEmpleadoBl.ListarOpciones<SelectListItem>();
            if (tr.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, tr.Message);

            model.DocumentosLegales = tr.Result;
            return View(model);
        }

        [HasPermission("GES-EMPLEADO_DOCUMENTO_DESCARGAR")]
        public ActionResult DownloadFile(long id)
        {
            var tr = _empleadoDocumentoBl.Consultar<ArchivoModel>(id);
            // Casts the result to ArchivoModel and streams its bytes with the stored content type
            // and file name as a download.
            var modelArchivo = tr.Result as ArchivoModel;

            return File(modelArchivo.FileContent, modelArchivo.FileContentType, modelArchivo.FileName);
        }

        [HttpPost]
        [HasPermission("GES-EMPLEADO_DOCUMENTO_ELIMINAR")]
        public ActionResult Eliminar(long id)
        {
            var response = new ResponseP();
            
            var tr = _empleadoDocumentoBl.Eliminar(id);
            response.message = tr.Message;
            // True only for TransactionState.Success; the message is returned in both cases for
            // the caller to show.
            response.state = tr.State == TransactionState.Success;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
