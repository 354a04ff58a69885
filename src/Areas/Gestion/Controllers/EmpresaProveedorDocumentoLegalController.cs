/*
 * Lists, downloads and creates legal documents for a company provider. The GET actions only build
 * a view model from route values (id and empresaId), which the views carry back on later posts.
 * The POST Listar returns a page of rows as JSON. DownloadFile sends a stored file. The POST Crear
 * validates the form, checks the uploaded file for type and size, and only then passes it to
 * business logic. Results and errors go back either as JSON or as ModelState entries keyed "Error"
 * or "Success" on the re-rendered form.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using BL.General;
using BL.Gestion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP, Authorize]
    public class EmpresaProveedorDocumentoLegalController : Controller
    {
        private readonly EmpresaProveedorDocumentoLegalBl _empresaProveedorDocumentoLegalBl;

        public EmpresaProveedorDocumentoLegalController()
        {
            _empresaProveedorDocumentoLegalBl = new EmpresaProveedorDocumentoLegalBl();
        }

        [HasPermission("GES-EMPRESA_PROVEEDOR_DOCUMENTO_LEGAL_LISTAR")]
        public ActionResult Listar(long id, long empresaId)
        {
            // No data is loaded here; the page only needs the two ids to request its rows through
            // the POST overload.
            var model = new ListarEmpresaProveedorDocumentoLegalViewModel {Id = id, EmpresaId = empresaId};
            return View(model);
        }

        [HttpPost, HasPermission("GES-EMPRESA_PROVEEDOR_DOCUMENTO_LEGAL_LISTAR")]
        public ActionResult Listar(long? id, long empresaId, RequestDT request)
        {
            // id is nullable so that a missing value reaches this check and returns 404, rather
            // than failing during parameter binding.
            if (id == null) return new HttpStatusCodeResult(404);

            // GetValueOrDefault just yields the value here, since null was handled above.
            var transaccion = _empresaProveedorDocumentoLegalBl.ConsultarEmpresaProveedorDocumentoLegal
                <EmpresaProveedorDocumentoLegalViewModel>(id.GetValueOrDefault(), empresaId, request);

            var response = new ResponseDT {error = transaccion.Message};
            if (transaccion.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-EMPRESA_PROVEEDOR_DOCUMENTO_LEGAL_DESCARGAR")]
        public ActionResult DownloadFile(long id)
        {
            // The result is cast to ArchivoModel; its content, MIME type and name feed File.
            var transaccion = _empresaProveedorDocumentoLegalBl.ConsultarDocumento<Helpers.ArchivoModel>(id);
            var model = transaccion.Result as Helpers.ArchivoModel;
            // The three-argument File overload sends the content with the given MIME type and uses
            // the file name as the download name.
            return File(model.FileContent, model.FileContentType, model.FileName);
        }

        [HasPermission("GES-EMPRESA_PROVEEDOR_DOCUMENTO_LEGAL_CREAR")]
        public ActionResult Crear(long id, long empresaId)
        {
            var model = new CrearEmpresaProveedorDocumentoLegalViewModel
            {
                Id = id, 
                EmpresaId = empresaId
            };

            return View(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-EMPRESA_PROVEEDOR_DOCUMENTO_LEGAL_CREAR")]
        public ActionResult Crear(long? id, CrearEmpresaProveedorDocumentoLegalViewModel model)
        {
            if (id == null) return new HttpStatusCodeResult(404);

            // An invalid form skips the upload and business call; the posted model is shown again
            // with an "Error" entry.
            if (!ModelState.IsValid)
            {
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            }
            else
            {
                // Only the image type is accepted, and the size limit is the integer value of
                // PesoPermitido.UnaMegaByte.
                var transactionArchivo = Helpers.Archivo.CargarArchivo(model.Documento, new List<Helpers.Archivo.TipoArchivoPermitido>
                {
                    Helpers.Archivo.TipoArchivoPermitido.Imagen
                }, (int)Helpers.Archivo.PesoPermitido.UnaMegaByte);

                // A rejected file returns at once, so nothing reaches the business layer and the
                // form shows the file error.
                if (transactionArchivo.State == TransactionState.Error)
                {
                    ModelState.AddModelError("Error", transactionArchivo.Message);
                    return View(model);
                }

                // The processed file is stored on the model so the business call gets the file
                // together with the form fields.
                model.DocumentoModel = (Helpers.ArchivoModel) transactionArchivo.Result;

                var transaccion = _empresaProveedorDocumentoLegalBl.CrearEmpresaProveedorDocumentoLegal(id.Value, model);
                var tipoMensaje = transaccion.State == TransactionState.Error ? "Error" : "Success";
                // Success is also added through AddModelError, under "Success", so the re-rendered
                // view can show either outcome the same way.
                ModelState.AddModelError(tipoMensaje, transaccion.Message);
            }

            return View(model);
        }
    }
}
