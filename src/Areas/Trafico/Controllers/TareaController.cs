/*
 * Handles the task (Tarea) screens of the Trafico area. GET actions load a view model through
 * TareaBl or other business classes and return a partial view. POST actions validate the bound
 * model, call TareaBl and answer with JSON. List actions share one pattern: a RequestDT goes in,
 * and a ResponseDT comes out with recordsTotal and data, or with only error when the call fails.
 * The create, respond and edit-date flows move uploaded temporary files, save the task, reload its
 * email data, render each email template once and mail every recipient in turn, returning at the
 * first failure.
 */
using PPE.Utils;
using SelraVia.Areas.Trafico.Models;
using SelraVia.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Trafico.Controllers
{
    /// <summary>
    /// AuthorizeP and Authorize apply to every action. Most actions add a HasPermission code on
    /// top. ListarResponsables, ListarUsuariosAsignados, ListarAsignados and Ver have none, so only
    /// these two class-level filters guard them.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class TareaController : Controller
    {
        /// <summary>
        /// Read once, when the type is first used, from the UploadsPathBase app setting, and shared
        /// by every instance. ConfigurationManager.AppSettings yields null when the key is absent.
        /// </summary>
        public static string _pathBase = System.Configuration.ConfigurationManager.AppSettings["UploadsPathBase"];
        /// <summary>
        /// Handles every task query and write in this controller. It is built with the current
        /// session model so its calls act for the logged-in user.
        /// </summary>
        private BL.Trafico.TareaBl _tareaBl;
        private BL.Parametrizacion.TipoActividadBl _tipoActividadBl;
        /// <summary>
        /// Both business objects take Sesion.GetSesionModel() at construction, so the session is
        /// read once per controller instance. MVC normally creates one controller per request, so
        /// each request gets objects bound to its own session.
        /// </summary>
        public TareaController()
        {
            _tareaBl = new BL.Trafico.TareaBl(Sesion.GetSesionModel());
            _tipoActividadBl = new BL.Parametrizacion.TipoActividadBl(Sesion.GetSesionModel());
        }

        [HttpPost]
        [HasPermission("TRA-TAREA_LISTAR")]
        public ActionResult Listar(long ordenTrabajoId, RequestDT request, long? tareaTipoCreacionId = null, long? tareaEstadoId = null)
        {
            // Filters the tasks of one work order. The two optional ids go to the business call
            // unchanged, and the second generic type is the per-user row type nested inside each
            // task row.
            var transaction = _tareaBl.Listar<TareaViewModel, TareaUsuarioViewModel>(ordenTrabajoId, request, tareaTipoCreacionId, tareaEstadoId);
            // error is filled before the state check, so a failed call still carries its message
            // to the grid. On success, error holds whatever message the business call returned.
            ResponseDT response = new ResponseDT()
            {
                error = transaction.Message
            };

            // On failure, recordsTotal and data keep their defaults, so the grid gets no rows,
            // only the error text.
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            // recordsTotal comes from the business layer, not from counting data, so it can exceed
            // the rows in this page.
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("TRA-TAREA_CREAR")]
        public ActionResult Crear(long id)
        {
            // Here id is the work order id, not a task id; the new task is attached to that order
            // when posted.
            var model = new TareaCrearViewModel()
            {
                OrdenTrabajoId = id
            };
            var usuarioId = Sesion.GetId();

            var usuarioAsignadoBl = new BL.Gestion.UsuarioAsignadoBl();
            // Department options are limited to those linked to the logged-in user, whose id comes
            // from the session.
            var transaction = usuarioAsignadoBl.ListarOpcionesDepartamentosTraficoPorUsuario<SelectListItem>(usuarioId.Value);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaDepartamentosTrafico = transaction.Result;

            //Presupuestos
            var presupuestoBl = new BL.Produccion.PresupuestoBl();
            // The same var transaction is reused, so both business calls return the same
            // transaction type. Only budgets of this work order that are pending client approval
            // are offered.
            transaction = presupuestoBl.ListaOpcionesPendientesAprobacionClientePorOrdenTrabajo<SelectListItem>(id);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaPresupuestos = transaction.Result;
            return PartialView(model);
        }

        [HttpPost]
        [HasPermission("TRA-TAREA_CREAR")]
        public ActionResult UploadFileCrear(HttpPostedFileBase file)
        {
            // Stores the upload in temporary storage and accepts any file type. The Crear and
            // Responder posts later copy such files by Name and Path into Trafico/Tarea.
            var transaction = UploadP.SaveTemporaryFile(file, UploadP.FileTypes.All);
            // state is true only for TransactionState.Ok. data carries the temporary file
            // description and message carries the upload result text.
            var response = new ResponseP()
            {
                state = transaction.State == TransactionState.Ok ? true : false,
                data = transaction.Result,
                message = transaction.Message
            };
            return Json(response);
        }

        [HttpPost]
        [HasPermission("TRA-TAREA_CREAR")]
        public ActionResult UploadMultiFilesCrear(List<HttpPostedFileBase> file)
        {
            // Capacity is set to the number of posted files, and the result list keeps their
            // order.
            List<ResponseP> responseList = new List<ResponseP>(file.Count);

            // Each file is saved on its own. A failed file only yields a ResponseP with state
            // false and does not stop the rest, so for three files where the second fails the
            // client gets true, false, true.
            foreach (HttpPostedFileBase item in file)
            {
                var transaction = UploadP.SaveTemporaryFile(item, UploadP.FileTypes.All);
                responseList.Add(new ResponseP()
                {
                    state = transaction.State == TransactionState.Ok ? true : false,
                    data = transaction.Result,
                    message = transaction.Message
                });
            }

            return Json(responseList);
        }

        [HttpPost]
        public ActionResult ListarResponsables(long departamentoTraficoId, RequestDT request)
        {
            // Lists the directors of one traffic department as a paged grid, using the same
            // ResponseDT pattern as Listar.
            var transaction = _tareaBl.ListarDirectoresPorDepartamentoTrafico<TareaUsuarioViewModel>(departamentoTraficoId, request);
            ResponseDT response = new ResponseDT()
            {
                error = transaction.Message
            };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarUsuariosAsignados(long id, RequestDT request)
        {
            // Here id is a task id; returns the users assigned to that task in pages.
            var transaction = _tareaBl.ListarUsuariosAsignadosTarea<TareaUsuarioViewModel>(id, request);
            ResponseDT response = new ResponseDT()
            {
                error = transaction.Message
            };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarAsignados(long departamentoTraficoId, RequestDT request)
        {
            // Lists the users that can be assigned within one traffic department, paged like the
            // other grids.
            var transaction = _tareaBl.ListarAsignadosPorDepartamentoTrafico<TareaUsuarioViewModel>(departamentoTraficoId, request);
            ResponseDT response = new ResponseDT()
            {
                error = transaction.Message
            };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("TRA-TAREA_CREAR")]
        [ValidateAntiForgeryToken]
        public ActionResult Crear(TareaCrearViewModel model)
        {
            // state starts false, so every early return below reports failure unless state is set
            // to true at the end.
            var response = new ResponseP();
            // An invalid form returns at once, before any file is copied or anything is saved.
            if (!ModelState.IsValid)
                return Json(new ResponseP { message = "Debes diligenciar el formulario correctamente." });
            else
            {
                //Mover archivos
                var listaSoportes = new List<SelraVia.Helpers.FileP>();
                // Each temporary upload is copied into Trafico/Tarea. The new FileP keeps the
                // user's original name but takes the path of the copy.
                foreach (var item in model.ListaArchivos)
                {
                    var transaction = UploadP.CopyTemporaryFile(item.Name, item.Path, "Trafico/Tarea");
                    listaSoportes.Add(new SelraVia.Helpers.FileP()
                    {
                        OriginalName = item.OriginalName,
                        Path = transaction.Result.Path
                    });
                }
                // The list is replaced before _tareaBl.Crear, so the saved task points to the
                // copied files rather than the temporary ones.
                model.ListaArchivos = listaSoportes;

                // On success Result is the new task id, which the email lookup below needs.
                var transactionCrear = _tareaBl.Crear(model);
                // The business message is stored before the state check, so a failure returns that
                // message with state false.
                response.message = transactionCrear.Message;
                if (transactionCrear.State == TransactionState.Error)
                    return Json(response);

                //Consultar los datos para el email de tareas
                var id = transactionCrear.Result;
                // Email data is read back after the save, so the mails show the task as stored.
                transactionCrear = _tareaBl.ConsutarDatos<CrearTareaEmail>(id);
                response.message = transactionCrear.Message;
                if (transactionCrear.State == TransactionState.Error)
                    return Json(response);
                var dataEmail = (transactionCrear.Result as CrearTareaEmail);
                // Passing Request.Url.Scheme makes Url.Action return an absolute URL, which a mail
                // client needs, pointing to the work order list.
                dataEmail.Link = Url.Action("Listar", "OrdenTrabajo", new { area = "Trafico" }, Request.Url.Scheme);
                // Rendered once, outside the loop, so every assigned user receives the same body.
                var emailAsignado = SelraVia.Helpers.Mail.RenderView("~/Areas/Trafico/Views/Tarea/CrearTareaAsignadoEmail.cshtml", dataEmail, "~/Views/Shared/_LayoutMail.cshtml");
                // Each recipient costs a lookup and a send. The first failure returns at once: the
                // task stays saved, later recipients are not mailed and the client gets state
                // false with that step's message.
                foreach (var asignado in model.ListaAsignados)
                {
                    // Ids 11 and 21 are skipped with no address lookup and no mail. Any other id,
                    // for example 35, goes through both steps.
                    if (asignado != 11 && asignado != 21)//Dpt comercial no pertenece a nadie
                    {
                        //Consultar correo del responsable a notificar
                        var usuarioId = (long)asignado;
                        var usuarioBl = new BL.Gestion.UsuarioBl();
                        // Result is the address used as the recipient in the Enviar call below.
                        transactionCrear = usuarioBl.ConsultarCorreo(usuarioId);
                        response.message = transactionCrear.Message;
                        if (transactionCrear.State == TransactionState.Error)
                            return Json(response);
                        var emailTo = transactionCrear.Result;

                        //Enviar email de notificación
                        transactionCrear = SelraVia.Helpers.Mail.Enviar("Tiene una nueva tarea (Asignado)", emailAsignado, emailTo);
                        response.message = transactionCrear.Message;
                        if (transactionCrear.State == TransactionState.Error)
                            return Json(response);
                    }
                }

                dataEmail.Link = Url.Action("Listar", "OrdenTrabajo", new { area = "Trafico" }, Request.Url.Scheme);
                // Uses the same dataEmail as the assigned-user mail but a separate template for
                // responsibles.
                var emailResponsable = SelraVia.Helpers.Mail.RenderView("~/Areas/Trafico/Views/Tarea/CrearTareaResponsableEmail.cshtml", dataEmail, "~/Views/Shared/_LayoutMail.cshtml");
                // Same flow as the assigned-user loop: ids 11 and 21 are skipped, and any failed
                // lookup or send ends the action.
                foreach (var responsable in model.ListaResponsables)
                {
                    if (responsable != 11 && responsable != 21)//Dpt comercial no pertenece a nadie
                    {
                        //Consultar correo del responsable a notificar
                        var usuarioId = (long)responsable;
                        var usuarioBl = new BL.Gestion.UsuarioBl();
                        transactionCrear = usuarioBl.ConsultarCorreo(usuarioId);
                        response.message = transactionCrear.Message;
                        if (transactionCrear.State == TransactionState.Error)
                            return Json(response);
                        var emailTo = transactionCrear.Result;

                        //Enviar email de notificación
                        transactionCrear = SelraVia.Helpers.Mail.Enviar("Tiene una nueva tarea (Responsable)", emailResponsable, emailTo);
                        response.message = transactionCrear.Message;
                        if (transactionCrear.State == TransactionState.Error)
                            return Json(response);
                    }
                }

                //Si hay presupuesto enviar email de notificación
                if (model.PresupuestoId != null)
                {
                    //Consultar datos para el email de aprobación del cliente
                    var transaction = new BL.Produccion.PresupuestoBl().ConsultarDatosAprobacionCliente<AprobacionClienteEmailViewModel>(model.PresupuestoId.Value);
                    // A failed budget lookup returns with state still false.
                    if (transaction.State == TransactionState.Error)
                        return Json(response);
                    var emailData = (transaction.Result as AprobacionClienteEmailViewModel);
                    // The business address wins whenever it is not null. An empty string is not
                    // null, so it is still chosen; the personal address is used only when
                    // CorreoEmpresarial is null.
                    var emailTo = emailData.CorreoEmpresarial == null ? emailData.CorreoPersonal : emailData.CorreoEmpresarial;
                    // Absolute link to the budget's Consultar page, with the budget id as route
                    // value.
                    emailData.Link = Url.Action("Consultar", "Presupuesto", new { area = "Produccion", id = model.PresupuestoId }, Request.Url.Scheme);
                    var emailPresupuesto = SelraVia.Helpers.Mail.RenderView("~/Areas/Trafico/Views/Tarea/AprobacionPresupuestoClienteEmail.cshtml", emailData, "~/Views/Shared/_LayoutMail.cshtml");

                    //Enviar email de notificación
                    transaction = SelraVia.Helpers.Mail.Enviar("Presupuesto aprobado por el cliente", emailPresupuesto, emailTo);
                    if (transaction.State == TransactionState.Error)
                        return Json(response);
                }
            }

            // Reached only after every save, lookup and send has succeeded, or when no recipients
            // or budget exist.
            response.state = true;
            response.message = "Transacción finalizada correctamente.";
            return Json(response);
        }

        [HttpPost]
        [HasPermission("TRA-TAREA_LISTAR")]
        public ActionResult ListarPendientes(RequestDT request, long? tipoAsignacionId)
        {
            var transaction = _tareaBl.ListarPendientes<TareaPendienteViewModel, TareaUsuarioViewModel>(request, tipoAsignacionId);
            ResponseDT response = new ResponseDT()
            {
                error = transaction.Message
            };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("TRA-TAREA_LISTAR")]
        public ActionResult ListarContestadas(RequestDT request, long? tipoAsignacionId)
        {
            var transaction = _tareaBl.ListarContestadas<TareaContestadaViewModel, TareaUsuarioViewModel>(request, tipoAsignacionId);
            ResponseDT response = new ResponseDT()
            {
                error = transaction.Message
            };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("TRA-TAREA_LISTAR")]
        public ActionResult ListarAsignadas(RequestDT request, long? tipoAsignacionId)
        {
            var transaction = _tareaBl.ListarAsignadas<TareaAsignadaViewModel, TareaUsuarioViewModel>(request, tipoAsignacionId);
            ResponseDT response = new ResponseDT()
            {
                error = transaction.Message
            };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("TRA-TAREA_CONSULTAR")]
        public ActionResult Consultar(long id)
        {
            // The second argument is false here. The other generic types shape the nested users,
            // files and art pieces of the task.
            var transaction = _tareaBl.Consultar<TareaConsultarViewModel, TareaUsuarioViewModel, TareaArchivoViewModel, TareaPiezaArteViewModel>(id, false);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            // The as cast gives null if Result is not a TareaConsultarViewModel.
            var model = transaction.Result as TareaConsultarViewModel;
            return PartialView(model);
        }

        [HasPermission("TRA-TAREA_RESPONDER")]
        public ActionResult Responder(long id)
        {
            // This is the only Consultar call in the controller that passes true; the other
            // screens pass false.
            var transaction = _tareaBl.Consultar<TareaResponderViewModel, TareaUsuarioViewModel, TareaArchivoViewModel, TareaPiezaArteViewModel>(id, true);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var model = transaction.Result as TareaResponderViewModel;

            var usuarioId = Sesion.GetId();
            var usuarioAsignadoBl = new BL.Gestion.UsuarioAsignadoBl();
            // Same department options as the create form, based on the logged-in user.
            transaction = usuarioAsignadoBl.ListarOpcionesDepartamentosTraficoPorUsuario<SelectListItem>(usuarioId.Value);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaDepartamentosTrafico = transaction.Result;

            //Presupuestos
            var presupuestoBl = new BL.Produccion.PresupuestoBl();
            // Budgets are looked up by the task's work order, taken from the loaded model.
            transaction = presupuestoBl.ListaOpcionesPendientesAprobacionClientePorOrdenTrabajo<SelectListItem>(model.OrdenTrabajoId);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaPresupuestos = transaction.Result;

            //Tipos de piezas de arte
            if (Sesion.HasPermission("TRA-TAREA_PIEZA_ARTE_CREAR"))
            {
                var piezaArteBl = new BL.Gestion.PiezaArteBl();
                transaction = piezaArteBl.ListarOpciones<SelectListItem>();
                if (transaction.State == TransactionState.Error)
                    return new HttpStatusCodeResult(500, transaction.Message);
                model.ListaTiposPiezasArte = transaction.Result;
            }
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("TRA-TAREA_RESPONDER")]
        public ActionResult Responder(TareaResponderViewModel model)
        {
            // As in Crear, state stays false until every step below has succeeded.
            var response = new ResponseP();
            if (!ModelState.IsValid)
                return Json(new ResponseP { message = "Debes diligenciar el formulario correctamente." });
            else
            {
                //Mover archivos
                var listaSoportes = new List<SelraVia.Helpers.FileP>();
                // Same file move as Crear: temporary uploads are copied into Trafico/Tarea and the
                // list is rebuilt with the copied paths before saving.
                foreach (var item in model.ListaArchivos)
                {
                    var transaction = UploadP.CopyTemporaryFile(item.Name, item.Path, "Trafico/Tarea");
                    listaSoportes.Add(new SelraVia.Helpers.FileP()
                    {
                        OriginalName = item.OriginalName,
                        Path = transaction.Result.Path
                    });
                }
                model.ListaArchivos = listaSoportes;

                // Result is the id whose email data is loaded next, and it is passed straight to
                // ConsutarDatos.
                var transactionResponder = _tareaBl.Responder(model);
                response.message = transactionResponder.Message;
                if (transactionResponder.State == TransactionState.Error)
                    return Json(response);

                //Consultar los datos para el email de tareas
                var id = transactionResponder.Result;
                transactionResponder = _tareaBl.ConsutarDatos<CrearTareaEmail>(id);
                response.message = transactionResponder.Message;
                if (transactionResponder.State == TransactionState.Error)
                    return Json(response);
                var dataEmail = (transactionResponder.Result as CrearTareaEmail);
                dataEmail.Link = Url.Action("Listar", "OrdenTrabajo", new { area = "Trafico" }, Request.Url.Scheme);
                // The assigned-user template is rendered once from the reloaded data and reused
                // for every recipient.
                var emailAsignado = SelraVia.Helpers.Mail.RenderView("~/Areas/Trafico/Views/Tarea/CrearTareaAsignadoEmail.cshtml", dataEmail, "~/Views/Shared/_LayoutMail.cshtml");
                // Every id in ListaAsignados is looked up and mailed, with no ids excluded. The
                // first failed lookup or send returns state false after the response has already
                // been saved.
                foreach (var asignado in model.ListaAsignados)
                {
                    //Consultar correo del responsable a notificar
                    var usuarioId = (long)asignado;
                    var usuarioBl = new BL.Gestion.UsuarioBl();
                    transactionResponder = usuarioBl.ConsultarCorreo(usuarioId);
                    response.message = transactionResponder.Message;
                    if (transactionResponder.State == TransactionState.Error)
                        return Json(response);
                    var emailTo = transactionResponder.Result;

                    //Enviar email de notificación
                    transactionResponder = Mail.Enviar("Tiene una nueva tarea (Asignado)", emailAsignado, emailTo);
                    response.message = transactionResponder.Message;
                    if (transactionResponder.State == TransactionState.Error)
                        return Json(response);
                }

                dataEmail.Link = Url.Action("Listar", "OrdenTrabajo", new { area = "Trafico" }, Request.Url.Scheme);
                var emailResponsable = SelraVia.Helpers.Mail.RenderView("~/Areas/Trafico/Views/Tarea/CrearTareaResponsableEmail.cshtml", dataEmail, "~/Views/Shared/_LayoutMail.cshtml");
                // Every responsible id is mailed with the responsible template, stopping at the
                // first failure.
                foreach (var responsable in model.ListaResponsables)
                {
                    //Consultar correo del responsable a notificar
                    var usuarioId = (long)responsable;
                    var usuarioBl = new BL.Gestion.UsuarioBl();
                    transactionResponder = usuarioBl.ConsultarCorreo(usuarioId);
                    response.message = transactionResponder.Message;
                    if (transactionResponder.State == TransactionState.Error)
                        return Json(response);
                    var emailTo = transactionResponder.Result;

                    //Enviar email de notificación
                    transactionResponder = Mail.Enviar("Tiene una nueva tarea (Responsable)", emailResponsable, emailTo);
                    response.message = transactionResponder.Message;
                    if (transactionResponder.State == TransactionState.Error)
                        return Json(response);
                }

                // When a budget is selected, only a failed lookup changes the result: it returns
                // before state is set to true.
                if (model.PresupuestoId != null)
                {
                    //Consultar los datos de aprobación del presupuesto
                    var transaction = new BL.Produccion.PresupuestoBl().ConsultarDatosAprobacionCliente<AprobacionClienteEmailViewModel>(model.PresupuestoId.Value);
                    if (transaction.State == TransactionState.Error)
                        return Json(response);
                }
            }

            response.state = true;
            response.message = "Transacción finalizada correctamente.";
            return Json(response);
        }

        [HasPermission("TRA-TAREA_CANCELAR")]
        public ActionResult Cancelar(long id)
        {
            // Loads the task with the flag false into the cancel view model.
            var transaction = _tareaBl.Consultar<TareaCancelarViewModel, TareaUsuarioViewModel, TareaArchivoViewModel, TareaPiezaArteViewModel>(id, false);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var model = transaction.Result as TareaCancelarViewModel;
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("TRA-TAREA_CANCELAR")]
        public ActionResult Cancelar(TareaCancelarViewModel model)
        {
            var response = new ResponseP();
            // An invalid form skips the cancel call, and state stays false.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _tareaBl.Cancelar(model);
                response.message = transaction.Message;
                // state mirrors the business result; the message is returned either way.
                response.state = transaction.State == TransactionState.Ok ? true : false;
            }

            return Json(response);
        }

        [HasPermission("TRA-TAREA_FINALIZAR")]
        public ActionResult Finalizar(long id)
        {
            // Loads the task into the finish view model with the flag false.
            var transaction = _tareaBl.Consultar<TareaFinalizarViewModel, TareaUsuarioViewModel, TareaArchivoViewModel, TareaPiezaArteViewModel>(id, false);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var model = transaction.Result as TareaFinalizarViewModel;
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("TRA-TAREA_FINALIZAR")]
        public ActionResult Finalizar(TareaFinalizarViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // Only a valid form reaches the business call, and its state and message go back
                // unchanged.
                var transaction = _tareaBl.Finalizar(model);
                response.message = transaction.Message;
                response.state = transaction.State == TransactionState.Ok ? true : false;
            }

            return Json(response);
        }

        [HasPermission("TRA-TAREA_EDITAR")]
        public ActionResult EditarFechaHoraEntrega(long id)
        {
            var model = new TareaEditarFechaHoraEntregaViewModel()
            {
                OrdenTrabajoId = id
            };
            var usuarioId = Sesion.GetId();

            // Here id is a task id. The view model built above is replaced by the loaded task, and
            // the department options are added afterwards.
            var transaction = _tareaBl.Consultar<TareaEditarFechaHoraEntregaViewModel, TareaUsuarioViewModel, TareaArchivoViewModel, TareaPiezaArteViewModel>(id, false);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model = transaction.Result;

            var usuarioAsignadoBl = new BL.Gestion.UsuarioAsignadoBl();
            // Department options again depend on the logged-in user's id.
            transaction = usuarioAsignadoBl.ListarOpcionesDepartamentosTraficoPorUsuario<SelectListItem>(usuarioId.Value);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaDepartamentosTrafico = transaction.Result;
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("TRA-TAREA_EDITAR")]
        public ActionResult EditarFechaHoraEntrega(TareaEditarFechaHoraEntregaViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // Saves the new delivery date and time. The outcome decides whether any mail is
                // sent.
                var transaction = _tareaBl.EditarFechaHoraEntrega(model);
                response.message = transaction.Message;
                response.state = transaction.State == TransactionState.Ok ? true : false;
                // The task id for the email lookup comes from the posted model, since the edit
                // call's result is not used as an id.
                var id = model.Id;

                // Notifications go out only after a successful edit.
                if (response.state)
                {
                    //Consultar los datos para el email de tareas
                    transaction = _tareaBl.ConsutarDatos<CrearTareaEmail>(id);
                    response.message = transaction.Message;
                    if (transaction.State == TransactionState.Error)
                        return Json(response);

                    var dataEmail = (transaction.Result as CrearTareaEmail);
                    dataEmail.Link = Url.Action("Listar", "OrdenTrabajo", new { area = "Trafico" }, Request.Url.Scheme);

                    // Same assigned-user template as task creation, rendered once for all
                    // recipients.
                    var emailAsignado = SelraVia.Helpers.Mail.RenderView("~/Areas/Trafico/Views/Tarea/CrearTareaAsignadoEmail.cshtml", dataEmail, "~/Views/Shared/_LayoutMail.cshtml");
                    // Ids 11 and 21 are skipped. Any failed lookup or send returns at once with
                    // that step's message and state still true from the successful edit.
                    foreach (var asignado in model.ListaAsignados)
                    {
                        if (asignado != 11 && asignado != 21)//Dpt comercial no pertenece a nadie
                        {
                            //Consultar correo del responsable a notificar
                            var usuarioId = (long)asignado;
                            var usuarioBl = new BL.Gestion.UsuarioBl();
                            transaction = usuarioBl.ConsultarCorreo(usuarioId);
                            response.message = transaction.Message;
                            if (transaction.State == TransactionState.Error)
                                return Json(response);
                            var emailTo = transaction.Result;

                            //Enviar email de notificación
                            transaction = SelraVia.Helpers.Mail.Enviar("Tiene una nueva tarea (Asignado)", emailAsignado, emailTo);
                            response.message = transaction.Message;
                            if (transaction.State == TransactionState.Error)
                                return Json(response);
                        }
                    }

                    dataEmail.Link = Url.Action("Listar", "OrdenTrabajo", new { area = "Trafico" }, Request.Url.Scheme);
                    var emailResponsable = SelraVia.Helpers.Mail.RenderView("~/Areas/Trafico/Views/Tarea/CrearTareaResponsableEmail.cshtml", dataEmail, "~/Views/Shared/_LayoutMail.cshtml");
                    // Responsibles follow the same rules, with the responsible template.
                    foreach (var responsable in model.ListaResponsables)
                    {
                        if (responsable != 11 && responsable != 21)//Dpt comercial no pertenece a nadie
                        {
                            //Consultar correo del responsable a notificar
                            var usuarioId = (long)responsable;
                            var usuarioBl = new BL.Gestion.UsuarioBl();
                            transaction = usuarioBl.ConsultarCorreo(usuarioId);
                            response.message = transaction.Message;
                            if (transaction.State == TransactionState.Error)
                                return Json(response);
                            var emailTo = transaction.Result;

                            //Enviar email de notificación
                            transaction = SelraVia.Helpers.Mail.Enviar("Tiene una nueva tarea (Responsable)", emailResponsable, emailTo);
                            response.message = transaction.Message;
                            if (transaction.State == TransactionState.Error)
                                return Json(response);
                        }
                    }
                    // Replaces the last send's message with the final success text.
                    response.message = "Transacción finalizada correctamente.";
                    response.state = true;
                }
                else {
                    // Any failed edit is reported with this fixed text, and the business message
                    // set above is overwritten.
                    response.message = "La orden de trabajo se encuentra cerrada";
                    response.state = false;
                }
            }
            return Json(response);
        }

        [HasPermission("TRA-TAREA_EDITAR")]
        public ActionResult ListarCambiosFechaHoraEntrega(long id)
        {
            // Loads only the task number data used by the change-history view. A failure returns
            // 500 with no message.
            var transaction = _tareaBl.ConsultarNumero<TareaListarCambiosFechaHoraEntregaViewModel>(id);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500);

            var model = transaction.Result as TareaListarCambiosFechaHoraEntregaViewModel;
            return PartialView(model);
        }

        [HasPermission("TRA-TAREA_EDITAR")]
        [HttpPost]
        public ActionResult ListarCambiosFechaHoraEntrega(long tareaId, RequestDT request)
        {
            // Paged list of delivery date changes for one task, using the shared grid pattern.
            var transaction = _tareaBl.ListarCambiosFechaHoraEntrega<TareaListarCambiosFechaHoraEntregaViewModel>(tareaId, request);

            ResponseDT response = new ResponseDT()
            {
                error = transaction.Message
            };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("TRA-TAREA_STATUS_CLIENTE_LISTAR")]
        public ActionResult ListarStatusCliente(long id)
        {
            // Uses the same view model type as the delivery date history.
            var transaction = _tareaBl.ConsultarNumero<TareaListarCambiosFechaHoraEntregaViewModel>(id);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500);

            var model = transaction.Result as TareaListarCambiosFechaHoraEntregaViewModel;
            return PartialView(model);
        }

        [HasPermission("TRA-TAREA_STATUS_CLIENTE_LISTAR")]
        [HttpPost]
        public ActionResult ListarStatusCliente(long tareaId, RequestDT request)
        {
            // Paged list of client status entries for one task.
            var transaction = _tareaBl.ListaStatusCliente<TareaStatusClienteViewModel>(tareaId, request);

            ResponseDT response = new ResponseDT()
            {
                error = transaction.Message
            };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("TRA-TAREA_STATUS_CLIENTE_CREAR")]
        public ActionResult CrearStatusCliente(long id)
        {
            // Loads the task number data into the create view model and then adds the status
            // options.
            var transaction = _tareaBl.ConsultarNumero<CrearTareaStatusClienteViewModel>(id);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var model = transaction.Result as CrearTareaStatusClienteViewModel;

            var tareaStatusClienteBl = new BL.General.TareaStatusClienteBl();
            // The status options come from TareaStatusClienteBl, so any status defined there
            // appears in the form.
            transaction = tareaStatusClienteBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaStatusCliente = transaction.Result;
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("TRA-TAREA_STATUS_CLIENTE_CREAR")]
        public ActionResult CrearStatusCliente(CrearTareaStatusClienteViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // Only a valid form is saved, and the business state and message are returned as
                // they are.
                var transaction = _tareaBl.CrearStatusCliente(model);
                response.message = transaction.Message;
                response.state = transaction.State == TransactionState.Ok ? true : false;
            }

            return Json(response);
        }

        [HasPermission("TRA-TAREA_RESPONDER")]
        public string Cumpleanios(long id)
        {
            // Returns the same fixed text whatever the id. MVC writes a string return value
            // straight into the response body.
            return "feliz cumpleanios";
        }

        [HasPermission("TRA-TAREA_RESPONDER")]
        public ActionResult DescargarArchivos(long id)
        {
            // Lists the stored files of the task given by id.
            var transaction = _tareaBl.LIstarArchivos<TareaArchivoViewModel>(id);
            var model = transaction.Result as List<TareaArchivoViewModel>;
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            // Only each file's Path is passed to the zip step, in the order the files were listed.
            var path = new List<string>();
            foreach (var item in model)
            {
                path.Add(item.Path);
            }
            // Builds one archive from all the paths under Trafico/Tarea. A failure returns 500
            // with its message.
            transaction = UploadP.GenerateZip(path, "Trafico/Tarea");
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            var file = transaction.Result as SelraVia.Helpers.FileP;
            // File reads the archive from file.Path and offers it for download under file.Name.
            return File(file.Path, ".zip", file.Name);
        }

        /// <summary>
        /// The url parameter is used as the view name or path given to View, so it decides which
        /// view is rendered.
        /// </summary>
        public ActionResult Ver(string url) {
            return View(url);
        }
    }
}
