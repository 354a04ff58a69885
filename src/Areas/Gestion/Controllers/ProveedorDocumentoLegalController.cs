/*
 * Serves the MVC actions for a supplier's legal documents: the list page and its paged JSON data,
 * file download, the upload-and-create form, a list by advance, and deletion. Every action passes
 * its work to a business-layer object, which the constructor builds from the session model.
 * Business calls return a Transaction whose State decides whether the error message or the result
 * data goes back to the caller. The create GET and POST both look up the supplier's country to
 * fill the legal-document-type dropdown.
 */
using BL.Gestion;
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Helpers;
using System.Collections.Generic;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    /// <summary>
    /// Both filters apply to every action, and each action also requires its own named permission
    /// through HasPermission.
    /// </summary>
    [Authorize, AuthorizeP]
    public class ProveedorDocumentoLegalController : Controller
    {
        /// <summary>
        /// Built once per controller instance from the current session model, so each request's
        /// queries run with that request's session.
        /// </summary>
        private readonly ProveedorDocumentoLegalBl _proveedorDocumentoLegalBl;

        public ProveedorDocumentoLegalController()
        {
            _proveedorDocumentoLegalBl = new ProveedorDocumentoLegalBl(Sesion.GetSesionModel());
        }

        [HasPermission("GES-PROVEEDOR_DOCUMENTO_LEGAL_LISTAR")]
        public ActionResult Listar(long id)
        {
            var model = new ListarProveedorDocumentoLegalViewModel()
            {
                ProveedorId = id
            };
            return View(model);
        }

        /// <summary>
        /// A missing id returns 404 before any query runs; otherwise the reply always carries the
        /// business message in error.
        /// </summary>
        [HttpPost, HasPermission("GES-PROVEEDOR_DOCUMENTO_LEGAL_LISTAR")]
        public ActionResult Listar(long? id, RequestDT request)
        {
            if (!id.HasValue)
                return new HttpStatusCodeResult(404);

            var respuesta = _proveedorDocumentoLegalBl.ConsultarProveedorDocumentoLegal<ListarProveedorDocumentoLegalViewModel>(id.Value, request);
            var responseDT = new ResponseDT { error = respuesta.Message };
            if (respuesta.State == TransactionState.Error)
                return Json(responseDT, JsonRequestBehavior.AllowGet);

            // The record count and rows are filled only on success, so an error reply has just the
            // message.
            responseDT.recordsTotal = respuesta.RecordsTotal;
            responseDT.data = respuesta.Result;

            return Json(responseDT, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-PROVEEDOR_DOCUMENTO_LEGAL_DESCARGAR")]
        public ActionResult DownloadFile(long id)
        {
            // The stored content type and file name are passed to File, so the browser receives
            // the download under that name.
            var respuesta = _proveedorDocumentoLegalBl.ConsultarDocumento<ArchivoModel>(id);
            var archivo = respuesta.Result as ArchivoModel;
            return File(archivo.FileContent, archivo.FileContentType, archivo.FileName);
        }

        [HasPermission("GES-PROVEEDOR_DOCUMENTO_LEGAL_CREAR")]
        public ActionResult Crear(long id)
        {
            // The GET sets -1 here, while the POST sets the state from the EstadoProceso enum.
            ViewBag.EstadoProceso = -1;
            ViewBag.MensajeProceso = "";

            var empresaBl = new EmpresaBl();
            // The route id is the supplier id, and its country selects which legal document types
            // are offered.
            var respuesta = new ProveedorBl().ConsultarPaisPorId(id);
            var pais = respuesta.Result;

            var model = new CrearProveedorDocumentoLegalViewModel()
            {
                ProveedorId = id
            };

            var tipoDocumentoLegalBl = new TipoDocumentoLegalBl();
            respuesta = tipoDocumentoLegalBl.ListarOpcionesPorPais<SelectListItem>(pais);
            ViewBag.ListaTipoDocumentoLegal = respuesta.Result;
            // Both view lists receive the same option list.
            ViewBag.ListaImpuestosRentables = respuesta.Result;

            return View(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-PROVEEDOR_DOCUMENTO_LEGAL_CREAR")]
        public ActionResult Crear(long? id, CrearProveedorDocumentoLegalViewModel model)
        {
            // The state starts as Guardado, and each failing branch below overwrites it with
            // SinGuardar.
            ViewBag.EstadoProceso = (int)EstadoProceso.Guardado;
            ViewBag.MensajeProceso = "";

            if (!id.HasValue)
                return new HttpStatusCodeResult(404);

            Transaction respuesta;
            if (!ModelState.IsValid)
            {
                ViewBag.MensajeProceso = "Debe diligenciar el formulario correctamente.";
                ViewBag.EstadoProceso = (int)EstadoProceso.SinGuardar;
            }
            else
            {
                // Only image or PDF uploads within the one-megabyte limit are accepted; on success
                // Result holds the file model, which is attached to the view model before
                // creation.
                respuesta = Archivo.CargarArchivo(model.Documento, new List<Archivo.TipoArchivoPermitido>() { Archivo.TipoArchivoPermitido.Imagen, Archivo.TipoArchivoPermitido.Pdf }, (int)Archivo.PesoPermitido.UnaMegaByte);
                if (respuesta.State == TransactionState.Error)
                {
                    ViewBag.EstadoProceso = (int)EstadoProceso.SinGuardar;
                    ViewBag.MensajeProceso = "";
                }
                else
                {
                    model.DocumentoModel = respuesta.Result;
                    respuesta = _proveedorDocumentoLegalBl.CrearProveedorDocumentoLegal(id.Value, model);
                    // The view shows both the creation outcome and its message.
                    ViewBag.EstadoProceso = respuesta.State == TransactionState.Error ? (int)EstadoProceso.SinGuardar : (int)EstadoProceso.Guardado;
                    ViewBag.MensajeProceso = respuesta.Message;
                }
            }

            // The dropdown is rebuilt on every POST, saved or not, because ViewBag values do not
            // survive to the next request.
            var empresaBl = new EmpresaBl();
            respuesta = new ProveedorBl().ConsultarPaisPorId(id.Value);
            var pais = respuesta.Result;

            var tipoDocumentoLegalBl = new TipoDocumentoLegalBl();
            respuesta = tipoDocumentoLegalBl.ListarOpcionesPorPais<SelectListItem>(pais);
            ViewBag.ListaTipoDocumentoLegal = respuesta.Result;

            return View(model);
        }

        #region AJAX
        /// <summary>
        /// Returns the same paged shape as Listar; a given proveedorId is passed through with the
        /// advance id.
        /// </summary>
        [HttpPost, HasPermission("GES-PROVEEDOR_DOCUMENTO_LEGAL_LISTAR")]
        public ActionResult ListarPorAnticipo(long id, RequestDT request, long? proveedorId = null)
        {
            var respuesta = _proveedorDocumentoLegalBl.ConsultarProveedorDocumentoLegalPorAnticipo<ListarProveedorDocumentoLegalViewModel>(id, request, proveedorId);
            var responseDT = new ResponseDT { error = respuesta.Message };
            if (respuesta.State == TransactionState.Error)
                return Json(responseDT, JsonRequestBehavior.AllowGet);

            responseDT.recordsTotal = respuesta.RecordsTotal;
            responseDT.data = respuesta.Result;

            return Json(responseDT, JsonRequestBehavior.AllowGet);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-PROVEEDOR_DOCUMENTO_LEGAL_CREAR")]
        public ActionResult EliminarDocumento(long id)
        {
            var respuesta = new ResponseP();
            // Only id is bound here, so ModelState reflects whether that value could be bound.
            if (!ModelState.IsValid)
                respuesta.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                var result = _proveedorDocumentoLegalBl.RemoverRegistro(id);
                // The state is true only when the removal returns Ok; any other state reports
                // failure with the business message.
                respuesta.state = result.State == TransactionState.Ok;
                respuesta.message = result.Message;
            }

            return Json(respuesta, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
