/*
 * Sample controller that exercises shared helpers: file upload, storage and download, templated
 * mail, two-step ajax uploads, Excel import, image cropping and a data-access call. Each action
 * calls a helper or a PruebaBl instance that returns a transaction with State, Message and Result.
 * Form actions show the Message through ViewBag or ModelState, while ajax actions copy State,
 * Result and Message into a ResponseP returned as JSON. Ajax uploads take two requests: the first
 * saves a temporary file, and a later one copies or crops it.
 */
using DataAnnotationsExtensions;
using Newtonsoft.Json;
using PPE.Utils;
using SelraVia.Helpers;
using SelraVia.Models;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Controllers
{
    public class PruebaController : Controller
    {

        #region Archivo
        #region Cargar Archivo
        public ActionResult UploadFile()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult UploadFile(System.Web.HttpPostedFileBase upload)
        {
            var transaction = Archivo.CargarArchivo(upload, new List<Archivo.TipoArchivoPermitido> { Archivo.TipoArchivoPermitido.Todos });

            if (transaction.State == TransactionState.Error)
                ViewBag.Message = transaction.Message;
            else
            {
                var archivo = transaction.Result;

                BL.General.PruebaBl pruebaBl = new BL.General.PruebaBl();
                transaction = pruebaBl.CrearFile(archivo);

                ViewBag.Message = transaction.Message;
            }

            return View();
        }
        #endregion

        #region Mostrar Archivo
        public ActionResult ShowFile(long id)
        {
            BL.General.PruebaBl pruebaBl = new BL.General.PruebaBl();
            // The generic result is cast with as, so a result of any other type leaves Archivo
            // null in the view model.
            var transaction = pruebaBl.ConsultarFile<ArchivoModel>(id);
            var archivo = transaction.Result as ArchivoModel;
            var vm = new FileViewModel
            {
                Id = id,
                Archivo = archivo,
            };
            return View(vm);
        }
        #endregion

        #region Descargar Archivo
        public ActionResult DownloadFile(long id)
        {
            BL.General.PruebaBl pruebaBl = new BL.General.PruebaBl();
            var transaction = pruebaBl.ConsultarFile<ArchivoModel>(id);
            var archivo = transaction.Result as ArchivoModel;
            // Passing a file name makes MVC send the content as a download attachment with that
            // name and the stored content type.
            return File(archivo.FileContent, archivo.FileContentType, archivo.FileName);
        }
        #endregion

        #endregion


        #region Envio de Correo
        public ActionResult SendMail()
        {
            return View();
        }

        [HttpPost]
        public ActionResult SendMail(SendMailViewModel model)
        {
            if (!ModelState.IsValid)
            {
                // The empty key makes this a model-level error, shown in a validation summary
                // rather than beside a field.
                ModelState.AddModelError("", "Ingrese los datos requeridos");
                return View(model);
            }

            // The mail body is the template view rendered with the posted model and wrapped in the
            // mail layout.
            string template = Mail.RenderView(
              "~/Views/Prueba/TemplateEmail.cshtml",
              model, "~/Views/Shared/_LayoutMail.cshtml");

            var pruebaBl = new BL.General.PruebaBl();
            var transaction = pruebaBl.ConsultarFile<ArchivoModel>(1);
            var archivo = transaction.Result as ArchivoModel;
            transaction = Mail.Enviar(model.Subject, template, model.To, null);

            // The outcome label becomes the ModelState key, so the view can tell a failed send
            // from a successful one by that key.
            var color = transaction.State == TransactionState.Error ? "Error" : "Success";
            ModelState.AddModelError(color, transaction.Message);

            return View();
        }
        #endregion

        #region Modal
        public ActionResult ModalConfirmation()
        {
            return View();
        }
        #endregion

        #region Subir archivos en ajax

        #region Requiere Boostrap 3 y drujba.js (dragAndDropEvvaDor)
        public ActionResult UploadFileAjax()
        {
            
            return View();
        }

        #region Ejecutar cuando se carga al archivo
        [HttpPost]
        public ActionResult UploadFileTemp(HttpPostedFileBase file)
        {
            // First step: the uploaded file is stored temporarily, and the helper's result is
            // returned to the client in data.
            var transaction = UploadP.SaveTemporaryFile(file, UploadP.FileTypes.All);
            ResponseP response = new ResponseP
            {
                state = transaction.State == TransactionState.Ok,
                data = transaction.Result,
                message = transaction.Message,
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Ejecutar al darle guardar cambios
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult UploadFileAjax(UploadFileAjaxViewModel model)
        {
            ResponseP response = new ResponseP();

            #region Guardar Cambios
            // Second step: the file named and located by the posted model is copied from temporary
            // storage into "Pruebas"; model.File must be present.
            var transaction = UploadP.CopyTemporaryFile(model.File.Name, model.File.Path, "Pruebas");
            response.state = transaction.State == TransactionState.Ok;
            response.message = transaction.Message;
            #endregion

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion
        #endregion



        #endregion


        #region Dapper
        public ActionResult DapperConsultar()
        {
            // The call's outcome is not inspected, and the action answers with status 500 in every
            // case.
            BL.Prueba.PruebaOrmBl.Transaction();
            return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError);
        }
        #endregion

        #region Guardar Archivo
        public ActionResult UploadFile2()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult UploadFile2(System.Web.HttpPostedFileBase upload)
        {
            // Stores the upload under "Produccion/Anticipos" with any file type allowed, then
            // shows only the helper's message.
            var transaction = Archivo.GuardarArchivo(upload, "Produccion/Anticipos",
                Archivo.TipoArchivoPermitido.Todos);
            ViewBag.Message = transaction.Message;
            return View();
        }
        #endregion

        #region Cargar Excel
        public ActionResult UploadExcel()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult UploadExcel(System.Web.HttpPostedFileBase upload)
        {
            // Only Excel files pass here; a saved file's result is read into a list of
            // ExcelViewModel rows, and the view shows the conversion's message.
            var transaction = Archivo.GuardarArchivo(upload, "Prueba",
                Archivo.TipoArchivoPermitido.Excel);
            if (transaction.State == TransactionState.Error)
            {
                ViewBag.Message = transaction.Message;
                return View();
            }
            else
            {
                transaction = ArchivoExcel.TransformarEnLista<ExcelViewModel>(transaction.Result);
                ViewBag.Message = transaction.Message;
                return View();
            }
        }
        #endregion

        #region Reportes
        public ActionResult Reporte()
        {
            return View();
        }

        public ActionResult Charts()
        {
            return View();
        }
        #endregion



        #region Cropear Imagenes
        #region Cargar Archivo
        public ActionResult UploadImage()
        {
            return View();
        }

        public ActionResult UploadImageModal()
        {
            // Rendered as a partial view, so no layout is applied.
            return PartialView();
        }

        #region Ejecutar cuando se carga al archivo
        [HttpPost]
        public ActionResult UploadImageTemp(HttpPostedFileBase file)
        {
            #region Guardar Archivo Temporal
            // Same temporary save as UploadFileTemp, accepting all file types.
            var transaction = UploadP.SaveTemporaryFile(file, UploadP.FileTypes.All);
            ResponseP response = new ResponseP
            {
                state = transaction.State == TransactionState.Ok,
                data = transaction.Result,
                message = transaction.Message,
            };
            #endregion

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Ejecutar al darle guardar cambios
        [HttpPost]
        public ActionResult UploadImage(ImageCropP Imagen)
        {
            // ImageCrop applies the crop request posted by the client, and its outcome is wrapped
            // the same way as the temporary upload's.
            var transaction = UploadP.ImageCrop(Imagen);
            ResponseP response = new ResponseP
            {
                state = transaction.State == TransactionState.Ok,
                data = transaction.Result,
                message = transaction.Message,
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion
        #endregion
        #endregion
    }
}
