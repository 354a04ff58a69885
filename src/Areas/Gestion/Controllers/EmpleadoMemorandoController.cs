/*
 * Handles memos attached to a company's employees. It returns the memo list as paged JSON for a
 * data table, serves partial views for the create and edit forms, and handles file upload and
 * download. UploadFile first saves a posted file to a temporary area and returns its descriptor.
 * The form then posts that descriptor back, and Crear or Editar copy it into
 * "Gestion/Empleado/Memorando" before handing the model to the business layer. DownloadFile reads
 * the stored file from under the application base directory. The business object is built once per
 * controller instance from the current session model.
 */
using System;
using PPE.Utils;
using System.Web;
using System.Web.Mvc;
using BL.Gestion;
using BL.General;
using System.IO;
using System.Linq;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Helpers;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class EmpleadoMemorandoController : Controller
    {
        private EmpleadoMemorandoBl _empleadoMemorandoBl;

        public EmpleadoMemorandoController()
        {
            _empleadoMemorandoBl = new EmpleadoMemorandoBl(Sesion.GetSesionModel());
        }

        [HasPermission("GES-EMPRESA_MEMORANDO_LISTAR")]
        public ActionResult Listar(long id)
        {
            // Puts the company id in ViewBag for the view; the POST overload of Listar receives
            // the same kind of id.
            ViewBag.IdEmpresa = id;
            return View();
        }

        [HttpPost]
        [HasPermission("GES-EMPRESA_MEMORANDO_LISTAR")]
        public ActionResult Listar(long? id, RequestDT request)
        {
            // A request without an id gets 404 and never reaches the business layer.
            if (id == null) return new HttpStatusCodeResult(System.Net.HttpStatusCode.NotFound);

            var transaccion = _empleadoMemorandoBl.Listar<EmpleadoMemorandoViewModel>(id.Value, request);

            // The transaction message is always copied into error, so a failed listing returns
            // only that message and no records.
            var response = new ResponseDT { error = transaccion.Message };
            if (transaccion.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-EMPRESA_MEMORANDO_CREAR")]
        public ActionResult Crear(long id)
        {
            // Here id is the company whose employees fill the dropdown, shaped as SelectListItem.
            var transaccion = _empleadoMemorandoBl.ListarEmpleados<SelectListItem>(id);

            if (transaccion.State == TransactionState.Error) return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaccion.Message);

            var model = new CrearEmpleadoMemorandoViewModel
            {
                ListaEmpleados = transaccion.Result
            };

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_MEMORANDO_CREAR")]
        public ActionResult Crear(CrearEmpleadoMemorandoViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // model.Memorando still describes the temporary upload from UploadFile; its Name
                // and Path locate it, and the copy moves it into the permanent memo folder.
                var transaccion = UploadP.CopyTemporaryFile(model.Memorando.Name, model.Memorando.Path, "Gestion/Empleado/Memorando");

                // The descriptor is rebuilt from the copied path plus the posted Type and
                // OriginalName; Name is not carried over.
                model.Memorando = new FileP { Path = transaccion.Result.Path, Type = model.Memorando.Type, OriginalName = model.Memorando.OriginalName };

                transaccion = _empleadoMemorandoBl.Crear(model);

                response.state = transaccion.State == TransactionState.Ok;
                response.message = transaccion.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-EMPRESA_MEMORANDO_EDITAR")]
        public ActionResult Editar(long id,long id2)
        {
            // id2 selects the memo record, while id (the company) is used below for the employee
            // list.
            var transaccion = _empleadoMemorandoBl.ConsultarMemorando<EditarEmpleadoMemorandoViewModel>(id2);

            if (transaccion.State == TransactionState.Error) return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaccion.Message);

            var model = transaccion.Result as EditarEmpleadoMemorandoViewModel;

            transaccion = _empleadoMemorandoBl.ListarEmpleados<SelectListItem>(id);

            if (transaccion.State == TransactionState.Error) return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaccion.Message);

            model.ListaEmpleados = transaccion.Result;

            // Loads the stored file's metadata by IdMemorando so the form shows the current file,
            // then replaces IdMemorando with that file record's Id.
            transaccion = _empleadoMemorandoBl.ConsultarArchivo<MemorandoModel>(model.IdMemorando);
            var memorando = transaccion.Result as MemorandoModel;
            model.Memorando.Path = memorando.Path;
            model.Memorando.OriginalName = memorando.Nombre;
            model.Memorando.Type = memorando.Type;

            model.IdMemorando = memorando.Id;

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_MEMORANDO_EDITAR")]
        public ActionResult Editar(EditarEmpleadoMemorandoViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // An IdMemorando of 0 means the posted Memorando is treated as a new temporary
                // upload and copied; any other value sends Memorando as null to Editar.
                if (model.IdMemorando == 0)
                {
                    var transaccion = UploadP.CopyTemporaryFile(model.Memorando.Name, model.Memorando.Path, "Gestion/Empleado/Memorando");
                    model.Memorando = new FileP { Path = transaccion.Result.Path, Type = model.Memorando.Type, OriginalName = model.Memorando.OriginalName };
                }
                else
                {
                    model.Memorando = null;
                }

                var result = _empleadoMemorandoBl.Editar(model);
                
                response.state = result.State == TransactionState.Ok;
                response.message = result.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult UploadFile(HttpPostedFileBase file)
        {
            // FileTypes.All puts no type restriction on the upload; the saved temporary file's
            // descriptor goes back in data for the form to post later.
            var transaction = UploadP.SaveTemporaryFile(file, UploadP.FileTypes.All);

            var response = new ResponseP
            {
                state = transaction.State == TransactionState.Ok,
                data = transaction.Result,
                message = transaction.Message
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-EMPRESA_MEMORANDO_DESCARGAR")]
        public ActionResult DownloadFile(long id)
        {
            var transaccion = _empleadoMemorandoBl.ConsultarArchivo<MemorandoModel>(id);

            var model = transaccion.Result as MemorandoModel;

            string serverPath = AppDomain.CurrentDomain.BaseDirectory;

            // Url.Content turns the stored app-relative path into a virtual path, which is
            // appended to the base directory to reach the file on disk.
            byte[] fileBytes = GetBytesFromFile(serverPath + Url.Content(model.Path));
            // The response uses the stored MIME type, and the stored name becomes the download
            // file name.
            return File(fileBytes, model.Type, model.Nombre);
        }

        /// <summary>
        /// Reads the whole file into one buffer sized by its length. Convert.ToInt32 throws
        /// OverflowException for files larger than int.MaxValue bytes. The finally block closes the
        /// stream even when opening succeeded but reading failed.
        /// </summary>
        private byte[] GetBytesFromFile(string fullFilePath)
        {
            FileStream fs = null;
            try
            {
                fs = System.IO.File.OpenRead(fullFilePath);
                byte[] bytes = new byte[fs.Length];
                fs.Read(bytes, 0, Convert.ToInt32(fs.Length));
                return bytes;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }
        }

    }
}
