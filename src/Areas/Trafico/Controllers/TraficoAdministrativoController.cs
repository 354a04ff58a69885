/*
 * Serves the administrative traffic-request screens. GET actions return views or partials, filling
 * dropdown lists from the business layer where a form needs them. POST actions take a form model,
 * stamp it with the session user's id where needed, pass it to the business layer as an object,
 * and turn the returned Transaction into ResponseP or ResponseDT JSON. File attachments take two
 * steps: UploadFile stores a temporary file and returns its result to the client, then the create
 * POST copies each listed temporary file into permanent storage before saving the request.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using SelraVia.Areas.Trafico.Models;
using PPE.Utils;
using SelraVia.Helpers;
using BL.Trafico;
using BL.General;

namespace SelraVia.Areas.Trafico.Controllers
{
    /// <summary>
    /// Both attributes apply to every action. Actions without their own HasPermission code rely on
    /// these class-level attributes alone.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class TraficoAdministrativoController : Controller
    {
        /// <summary>
        /// Built in the constructor, one per controller instance, and every action that reaches
        /// data goes through it.
        /// </summary>
        TraficoAdministrativoBl _TraficoAdministrativoBl;

        public TraficoAdministrativoController()
        {
            _TraficoAdministrativoBl = new TraficoAdministrativoBl();
        }

        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_MENU")]
        public ActionResult Menu()
        {
            return View();
        }

        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_ADMINISTRATIVA_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_ADMINISTRATIVA_CREAR")]
        public ActionResult Crear()
        {
            Transaction transaction;
            var model = new TraficoAdministrativoViewModel();

            // The business layer returns the companies as SelectListItem entries, which feed the
            // partial's ListaDeptos dropdown.
            transaction = _TraficoAdministrativoBl.ConsultarEmpresas<SelectListItem>();

            model.ListaDeptos = transaction.Result;

            return PartialView(model);
        }

        /// <summary>
        /// Both branches send the transaction's data and message, and only the state flag differs.
        /// Callers must read state in the JSON rather than the HTTP status.
        /// </summary>
        public ActionResult LitarDirectores(long id)
        {
            var transaction = _TraficoAdministrativoBl.ListarDirectores<SelectListItem>(id);

            if (transaction.State == TransactionState.Ok)
            {
                var response = new ResponseP { data = transaction.Result, state = true, message = transaction.Message };
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var response = new ResponseP { data = transaction.Result, state = false, message = transaction.Message };
                return Json(response, JsonRequestBehavior.AllowGet);
            }
        }


        [HttpPost]
        public ActionResult ListarTiposSolicitudes(long? id)
        {
            // A missing id answers 404 without calling the business layer.
            if (id == null)
            {
                return new HttpStatusCodeResult(404);
            }

            var transaction = _TraficoAdministrativoBl.ListaRequerimientos<SelectListItem>(id.Value);

            // An error becomes HTTP 500 with the business message as its description. Success
            // returns the bare list, not wrapped in ResponseP as in LitarDirectores.
            if (transaction.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, transaction.Message);
            }

            return Json(transaction.Result, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult UploadFile(HttpPostedFileBase file)
        {
            // Any file type is accepted into temporary storage. The returned data is what the
            // client later sends back in ListaArchivos so that Crear can copy it.
            var transactionFile = UploadP.SaveTemporaryFile(file, UploadP.FileTypes.All);

            var response = new ResponseP
            {
                state = (transactionFile.State == TransactionState.Ok),
                data = transactionFile.Result,
                message = transactionFile.Message
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_ADMINISTRATIVA_CREAR")]
        public ActionResult Crear(TraficoAdministrativoViewModel model)
        {
            var response = new ResponseP();

            // An invalid form returns only this message, and the other response fields keep their
            // defaults.
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            var lsFiles = new List<FileP>();

            // Each temporary file, found by its Name and Path, is copied into
            // "Trafico/Aprobaciones". The list is then rebuilt from the copy results, keeping the
            // original names, so the business layer stores the permanent paths.
            foreach (var id in model.ListaArchivos)
            {
                Transaction transactionFile = UploadP.CopyTemporaryFile(id.Name, id.Path, "Trafico/Aprobaciones");

                lsFiles.Add(new FileP
                {
                    Path = transactionFile.Result.Path,
                    OriginalName = id.OriginalName
                });
            }

            model.ListaArchivos = lsFiles;

            // The user id comes from the session and overwrites any value posted with the form.
            model.UsuarioId = Sesion.GetId();

            var transaction = _TraficoAdministrativoBl.Crear<ListaDirectores>((object)model);
            // The create result is read as the new request's id, which is then used to look up the
            // approval recipients.
            var id1 = (long)transaction.Result;
            response.state = transaction.State == TransactionState.Ok;

            response.message = transaction.Message;

            //Envio de correo de aprobacion
            var items = new List<ListaCorreosViewModel>();

            // Fetches the mail entries of the directors linked to the new request, keyed by its
            // id, and flattens them below into plain addresses.
            items = _TraficoAdministrativoBl.ListaCorreosDirectoresDepto<ListaCorreosViewModel>(id1);

            var lsCorreos = new List<string>();

            foreach (var item in items)
            {
                lsCorreos.Add(item.Correo);
            }

            Mail.Enviar("", "", lsCorreos, "");

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult Listar(long estadoId, RequestDT request)
        {
            // id.Value below expects the session to hold a user id.
            var id = Sesion.GetId();

            // Lists requests in state estadoId for the current user. Paging and search come from
            // the RequestDT table request.
            var transaction = _TraficoAdministrativoBl.Listar<ListaRequerimientosViewModel, ListaRequerimientosViewModel.ReponsableViewModel>(estadoId, id.Value, request);

            var response = new ResponseDT
            {
                error = transaction.Message
            };

            // On error only the error field is filled, so recordsTotal and data keep their
            // defaults.
            if (transaction.State == TransactionState.Error)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            // RecordsTotal is copied for the table's paging, alongside the page of rows in Result.
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_ADMINISTRATIVA_CREAR_STATUS")]
        public ActionResult CrearStatus(long id)
        {
            var model = new CrearStatusViewModel();
            // The id goes in both ViewBag and the model, so the view and the posted form both
            // carry it.
            ViewBag.IdSolicitud = id;
            model.IdSolicitud = id;
            return PartialView(model);
        }

        [HttpPost]
        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_ADMINISTRATIVA_CREAR_STATUS")]
        public ActionResult CrearStatus(CrearStatusViewModel model)
        {
            var response = new ResponseP();

            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            var id = Sesion.GetId();
            // Stamps the author from the session, as in the other POST forms.
            model.UsuarioId = id.Value;

            // Uses the non-generic Crear overload with the status model. Only state and message
            // are returned.
            var transaction = _TraficoAdministrativoBl.Crear((object)model);
            response.state = transaction.State == TransactionState.Ok;
            response.message = transaction.Message;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        public ActionResult ListarHistoricoStatus(long solicitudId)
        {
            var model = new HistoricoStatusViewModel();

            model.SolicitudId = solicitudId;
            ViewBag.IdSolicitud = solicitudId;


            return PartialView(model);
        }

        [HttpPost]
        public ActionResult ListarHistoricoStatus(long solicitudId, RequestDT request)
        {
            var id = Sesion.GetId();

            // Fetches one request's status history, paged by the table request. Empty, error and
            // success results follow the same ResponseDT pattern as the request list.
            var transaction = _TraficoAdministrativoBl.HistoricoStatus<HistoricoStatusViewModel>(solicitudId, request);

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

        public ActionResult CierreSolicitud(long solicitudId)
        {
            var model = new CierreSolicitudViewModel();
            // Loads the rating options as SelectListItem entries for the closing form's dropdown.
            var transaction = _TraficoAdministrativoBl.ListaCalificacion<SelectListItem>();

            model.ListaCalificacion = transaction.Result;
            ViewBag.IdSolicitud = solicitudId;
            // The request id is kept in both ViewBag and the model, as in CrearStatus.
            model.SolicitudId = solicitudId;

            return PartialView(model);
        }

        [HttpPost]
        public ActionResult CierreSolicitud(CierreSolicitudViewModel model)
        {
            var response = new ResponseP();

            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            var id = Sesion.GetId();
            model.UsuarioId = id.Value;

            // Closes the request with the validated model, which now carries the session user's
            // id.
            var transaction = _TraficoAdministrativoBl.CierreSolicitud((object)model);
            response.state = transaction.State == TransactionState.Ok;
            response.message = transaction.Message;


            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult CambiarEstado(CambiarEstadoClienteViewModel model)
        {
            // The posted model goes to the business layer as received. The response carries state
            // and message but no data.
            var transaction = _TraficoAdministrativoBl.CambiarEstado((object)model);

            var response = new ResponseP
            {
                state = transaction.State == TransactionState.Ok,
                message = transaction.Message
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
