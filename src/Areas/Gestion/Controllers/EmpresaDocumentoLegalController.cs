/*
 * Handles a company's legal documents over MVC: listing them, creating and editing them with an
 * uploaded PDF, emailing selected ones as attachments, and downloading a stored file. Each result
 * comes back from the business layer as a Transaction, and its State is checked before Result is
 * used. Every form view needs a list of legal document types, and that list depends on the
 * company's country, so the country is looked up first and then passed to
 * TipoDocumentoLegalEmpresaBl. The Crear and Editar POST actions report outcomes through
 * ModelState entries keyed "Error" or "Success". They then reload that country list so the same
 * view can be drawn again.
 */
using BL.Gestion;
using BL.Parametrizacion;

using SelraVia.Areas.Gestion.Models;
using SelraVia.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using PPE.Utils;

namespace SelraVia.Areas.Gestion.Controllers
{
    /// <summary>
    /// Every action must pass both AuthorizeP and the standard Authorize filter, and each action
    /// also requires its own HasPermission code.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class EmpresaDocumentoLegalController : Controller
    {
        //
        // GET: /Gestion/EmpresaDocumentoLegal/
        readonly BL.Gestion.EmpresaDocumentoLegalBl _empresaDocumentoLegalBl;
        /// <summary>
        /// The business object built here serves the listing, create, edit, send and download
        /// actions. The other business objects are created inside each action.
        /// </summary>
        public EmpresaDocumentoLegalController() {             
            this._empresaDocumentoLegalBl = new EmpresaDocumentoLegalBl();
        }

        /// <summary>
        /// Acción que carga la vista de listar empresaDocumentoLegal
        /// </summary>
        /// <param name="id">id de la empresa</param>
        /// <returns>vista de listar empresaDocumentoLegal </returns>
        [HasPermission("GES-EMPRESA_DOCUMENTO_LEGAL_LISTAR")]
        public ActionResult Listar(long id)
        {
            ListarEmpresaDocumentoLegalViewModel model = new ListarEmpresaDocumentoLegalViewModel();
            model.EmpresaId = id;
            var empresaBl = new EmpresaBl();
            // The country is needed before the document-type options can be listed. On a
            // business-layer error the action stops with a 500 whose description is the returned
            // message.
            var result = empresaBl.ConsultarPaisPorId(id);
            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, result.Message);

            //se llama el pais
            var pais = result.Result;

            //se listan los tipos de documento legal
            var tipoDocumentoLegalEmpresa = new TipoDocumentoLegalEmpresaBl();
            // The same result variable is reused. The generic argument asks for the options as
            // SelectListItem entries so the view can use them directly as a dropdown.
            result = tipoDocumentoLegalEmpresa.ListarOpcionesPorPais<SelectListItem>(pais);
            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, result.Message);

            // The listing view gets the options through its model, while Crear and Editar pass
            // them through ViewBag.ListaTipoDocumentoLegal.
            model.ListaTipoDocumentoLegal = result.Result;

            
            return View(model);
        }
        /// <summary>
        /// Acción que lista empresaDocumentoLegal
        /// </summary>
        /// <param name="id">id de la empresa</param>
        /// <param name="request">data</param>
        /// <returns>json con data de la lista empresaDocumentoLegal y los estados</returns>
        [HttpPost]
        [HasPermission("GES-EMPRESA_DOCUMENTO_LEGAL_LISTAR")]
        public ActionResult Listar(long id, RequestDT request)
        {

            // The route id is the company id. RequestDT carries the data table's request and is
            // passed through to the business layer unchanged.
            var result = _empresaDocumentoLegalBl.ConsultarEmpresaDocumentoLegal<ListarEmpresaDocumentoLegalViewModel>(id,request);


            // error is filled from the message even when the call succeeds.
            ResponseDT response = new ResponseDT { error = result.Message };


            // On error, recordsTotal and data are left at their defaults, so the table receives
            // only the error text.
            if (result.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = result.RecordsTotal;
            response.data = result.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Acción que carga la vista de crear empresaDocumentoLegal
        /// </summary>
        /// <param name="id">id de la empresa</param>
        /// <returns>vista de crear empresaDocumentoLegal </returns>
        [HasPermission("GES-EMPRESA_DOCUMENTO_LEGAL_CREAR")]
        public ActionResult Crear(long id)
        {
            //se crea el view model
            var model = new CrearEmpresaDocumentoLegalViewModel();

            //se asigna la empresa
            model.EmpresaId = id;

            //se consulta el pais
            var empresaBl = new EmpresaBl();
            var result = empresaBl.ConsultarPaisPorId(id);
            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, result.Message);

            //se llama el pais
            var pais = result.Result;
           

            TipoDocumentoLegalEmpresaBl listarBl =new TipoDocumentoLegalEmpresaBl();
            result = listarBl.ListarOpcionesPorPais<SelectListItem>(pais);
            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, result.Message);

            ViewBag.ListaTipoDocumentoLegal =  result.Result;


            // Estado is a string flag read by the view. The POST action sets it to "True" only
            // after both the upload and the creation succeed.
            ViewBag.Estado = "False";


            return View(model);
        }
        /// <summary>
        /// Acción que crear el empresaDocumentoLegal
        /// </summary>
        /// <param name="model">model empresaDocumentoLegal</param>
        /// <returns>devuelve a la pagina listar empresaDocumentoLegal</returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_DOCUMENTO_LEGAL_CREAR")]
        public ActionResult Crear(long id, CrearEmpresaDocumentoLegalViewModel model)
        {

            var result = new Transaction();
            

            string message = "";
            // The notification-email check runs apart from ModelState. A missing list of emails
            // forces the error branch even when every annotated field is valid.
            if ((model.Correos ==null || model.Correos.Length ==0))
            {
                message = "Debe agregar al menos un correo de notificación. Verifique e intente nuevamente. ";
            }

            if (message.Length > 0 || !ModelState.IsValid)
            {
                // The message joins the email notice, "Verificar el formulario. " and every model
                // error with ". ". For example, with no emails and errors A and B, it reads "Debe
                // agregar ... nuevamente. Verificar el formulario. A. B".
                message += "Verificar el formulario. " + String.Join(". ", ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage));
                ModelState.AddModelError("Error", message);
            }

            else
            {
                // This holds the ModelState key for the final message. It stays "Error" when the
                // upload fails, so that failure's message is reported under "Error".
                var variable = "Error";
                var tipoPermitidos = new List<Archivo.TipoArchivoPermitido>
                {
                    Archivo.TipoArchivoPermitido.Pdf
                };
                // Only PDF files within the UnaMegaByte limit are accepted. Unlike Editar, Crear
                // does not check Documento for null before loading it.
                result = Archivo.CargarArchivo(model.Documento, tipoPermitidos, (int)Archivo.PesoPermitido.UnaMegaByte);

                if (result.State == TransactionState.Ok)
                {
                    // The loaded file is attached to the view model before the business layer
                    // receives it, so the file and the record are created in one call.
                    model.DocumentoModel = (ArchivoModel) result.Result;
                    result = _empresaDocumentoLegalBl.CrearEmpresaDocumentoLegal(id, model);
                    variable = result.State == TransactionState.Ok ? "Success" : "Error";
                }


                // result now holds either the failed upload or the creation outcome, so "True"
                // means both steps succeeded.
                ViewBag.Estado = result.State == TransactionState.Ok ? "True" : "False";
                ModelState.AddModelError(variable, result.Message);
            }


            // This part is reached after validation failure, success or error alike, because the
            // view always needs EmpresaId and the type list to be drawn again.
            model.EmpresaId = id;
            //se consulta el pais
            var empresaBl = new EmpresaBl();
            result = empresaBl.ConsultarPaisPorId(id);
            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, result.Message);

            //se llama el pais
            var pais = result.Result;

            var tipoDocumentoLegalBl =new TipoDocumentoLegalEmpresaBl();
            
            result = tipoDocumentoLegalBl.ListarOpcionesPorPais<SelectListItem>(pais);
            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, result.Message);

            ViewBag.ListaTipoDocumentoLegal = result.Result;

            return View(model);
        }
        /// <summary>
        /// Acción que carga la vista de editar empresaDocumentoLegal
        /// </summary>
        /// <param name="id">id empresaDocumentoLegal a editar</param>
        /// <returns>vista de editar empresaDocumentoLegal </returns>

        [HttpGet]
        [HasPermission("GES-EMPRESA_DOCUMENTO_LEGAL_EDITAR")]
        public ActionResult Editar(long id)
        {
            var model = new EditarEmpresaDocumentoLegalViewModel();
            var empresaBl = new EmpresaBl();
            var listarBl = new TipoDocumentoLegalEmpleadoBl();

            //consultar el que se quiere editar
            var result = _empresaDocumentoLegalBl.ConsultarDetalle<EditarEmpresaDocumentoLegalViewModel>(id);
            // If the document cannot be loaded, the empty model is shown without the type
            // dropdown.
            if (result.State == TransactionState.Error)
                return View(model);

            model = result.Result;

            // Here id is the document id, so the country comes from the company stored on the
            // loaded record.
            result = empresaBl.ConsultarPaisPorId(model.EmpresaId);

           
            var pais = result.Result;

            var tipoDocumentoBl = new TipoDocumentoLegalEmpresaBl();
            result = tipoDocumentoBl.ListarOpcionesPorPais<SelectListItem>(pais);

            ViewBag.ListaTipoDocumentoLegal = result.Result;

            // Id is set again from the route after the model has been replaced by the loaded one.
            model.Id = id;

            return View(model);
        }
        /// <summary>
        /// Acción que editar de empresaDocumentoLegal
        /// </summary>
        /// <param name="model">model empresaDocumentoLegal</param>
        /// <returns>devuelve a la pagina listar empresaDocumentoLegal</returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_DOCUMENTO_LEGAL_EDITAR")]
        public ActionResult Editar(long? id, EditarEmpresaDocumentoLegalViewModel model)
        {
            //variable que almacena el resultado de la operacion
            var result = new Transaction();
            String message = "";
            //validacion
            if (model.Correos == null || model.Correos.Length == 0)
            {
                message = "Debe agregar al menos un correo de notificación. Verifique e intente nuevamente. ";
            }

            if (message.Length > 0 || !ModelState.IsValid)
            {
                message += "Verificar el formulario. " + String.Join(". ", ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage));
                ModelState.AddModelError("Error", message);
            }
            else {
                // A new file is optional when editing. If Documento is null, DocumentoModel stays
                // unset and no upload takes place.
                var cargaValida = true;

                if(model.Documento!=null)
                {
                    var tipoPermitidos = new List<Archivo.TipoArchivoPermitido>
                    {
                        Archivo.TipoArchivoPermitido.Pdf
                    };

                    result = Archivo.CargarArchivo(model.Documento, tipoPermitidos, (int)Archivo.PesoPermitido.UnaMegaByte);

                    if (result.State == TransactionState.Error)
                    {
                        ModelState.AddModelError("Error", result.Message);
                        cargaValida = false;
                    }
                    else
                        model.DocumentoModel = (ArchivoModel)result.Result;
                }

                // A rejected upload skips the edit call, so only the upload error is reported.
                if (cargaValida)
                {
                    // The record to edit is taken from the posted model.Id, not from the route id.
                    result = _empresaDocumentoLegalBl.EditarEmpresaDocumentoLegal(model.Id, model);

                    //mensaje de notificacion de error o exito sobre la operacion realizada
                    var variable = (result.State == TransactionState.Error) ? "Error" : "Success";
                    ModelState.AddModelError(variable, result.Message);
                }
            }

            //consultar empresa a la que se le esta agregando el tipoDocuemntoLegal
            var empresaBl = new EmpresaBl();
            // The country comes from the posted EmpresaId to rebuild the type list.
            result = empresaBl.ConsultarPaisPorId(model.EmpresaId);
            var pais = result.Result;

            //consulta de lista bl de la empresa seleccionada
           var tipoDocumentoBl = new TipoDocumentoLegalEmpresaBl();
            result = tipoDocumentoBl.ListarOpcionesPorPais<SelectListItem>(pais);
            ViewBag.ListaTipoDocumentoLegal = result.Result;

            //consultar el que se quiere editar

            result = _empresaDocumentoLegalBl.ConsultarDetalle<EditarEmpresaDocumentoLegalViewModel>(model.Id);
            // The edited record is loaded again. If that load fails, the posted model is shown
            // instead of the stored one.
            if (result.State == TransactionState.Error)
                return View(model);

            // The view shows stored values, and the messages added to ModelState above stay in
            // place. MVC HTML helpers still prefer values posted in ModelState over values in the
            // model.
            model = result.Result;

            

            return View(model);

        }

        /// <summary>
        /// Builds the send form with the company's own legal documents as selectable options.
        /// </summary>
        [HasPermission("GES-EMPRESA_DOCUMENTO_LEGAL_ENVIAR")]
        public ActionResult EnviarDocumentos(long id) 
        {
            var model = new EnviarCorreolViewModel();
            model.EmpresaId = id;

            //listar opciones de documentos de empresa
            var result = _empresaDocumentoLegalBl.ListarOpciones<SelectListItem>(id);

            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, result.Message);

            //asignar la lista
            model.DocumentosLegalesEmpresa = result.Result;

            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_DOCUMENTO_LEGAL_ENVIAR")]
        public ActionResult EnviarDocumentos(EnviarCorreolViewModel model)
        {
            //variable que almacena el resultado de la operacion
            var response = new ResponseP();

            // This action answers with JSON rather than a view, so the client reads message and
            // state from ResponseP.
            if (!ModelState.IsValid)
            {
                response.message = "Debe diligenciar el formulario correctamente.";
            }
            else
            {
                // The selected document ids are turned into their stored files. An email is sent
                // only when that lookup succeeds.
                var result = _empresaDocumentoLegalBl.ListarArchivos<ArchivoModel>(model.DocumentosLegales);
                if (result.State == TransactionState.Ok)
                {
                    var archivos = result.Result as List<ArchivoModel>;

                    result = Mail.EnviarConAdjunto(model.Asunto, model.Mensaje, model.Correos, archivos);
                }
                // message and state come from whichever step ran last: the file lookup if it
                // failed, otherwise the email send.
                response.message = result.Message;
                response.state = result.State == TransactionState.Ok;

            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-EMPRESA_DOCUMENTO_LEGAL_DESCARGAR")]
        public ActionResult DownloadFile(long id)
        {
            // id is the legal document id. The stored content, content type and file name are
            // returned as given by the business layer.
            var result = _empresaDocumentoLegalBl.ConsultarDocumento<ArchivoModel>(id);
            var file = result.Result as ArchivoModel;
            // Passing a file name makes MVC send the file as a download under that name.
            return File(file.FileContent, file.FileContentType, file.FileName);
        }
    }
}
