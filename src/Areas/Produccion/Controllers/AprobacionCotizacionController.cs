/*
 * Runs the approval workflow for quotes linked to a budget: it opens and submits approval
 * requests, lists approvals and their hierarchy for data tables, and records each approver's
 * answer. Every POST hands the work to AprobacionCotizacionBl, which returns a Transaction (State,
 * Message, Result, RecordsTotal), and the action maps it to a ResponseP or ResponseDT JSON reply.
 * After a request is created, or an approver answers without rejecting, the controller looks up
 * the next pending approvers and mails them a link to the approval list. A rejection, or an
 * approval that completes the whole process, instead sends one mail with a link to the budget.
 * Emails are rendered with Mail.RenderView inside the shared mail layout and sent with
 * Mail.Enviar.
 */
using BL.General;
using BL.Produccion;
using PPE.Utils;
using SelraVia.Helpers;
using SelraVia.Areas.Produccion.Models;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion.Controllers
{
    /// <summary>
    /// [Authorize] turns away unauthenticated requests before any action runs; each action can add
    /// its own HasPermission code on top of these class-level attributes.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class AprobacionCotizacionController : Controller
    {
        /// <summary>
        /// Business object that every action calls; it is built in the constructor, so it is bound
        /// to the session model read when this controller instance was created.
        /// </summary>
        private AprobacionCotizacionBl _aprobacionCotizacionBl;

        public AprobacionCotizacionController()
        {
            // The session model is read once, when the controller is constructed, so every
            // business call made by this instance uses that session.
            _aprobacionCotizacionBl = new AprobacionCotizacionBl(Sesion.GetSesionModel());
        }

        [HasPermission("PRO-COTIZACION_APROBACION_CREAR")]
        public ActionResult Crear(long id)
        {
            var model = new AprobacionCotizacionCrearViewModel()
            {
                PresupuestoId = id
            };

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-COTIZACION_APROBACION_CREAR")]
        public ActionResult Crear(AprobacionCotizacionCrearViewModel model)
        {
            // response.state is only ever set true or false after a successful model check, so an
            // invalid form returns it as the type leaves it by default.
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                #region Crear Aprobacion
                Transaction transaccion = _aprobacionCotizacionBl.Crear(model);
                response.message = transaccion.Message;
                // Success is reported as soon as the approval is created, so a later failure in
                // the approver lookup, data query or mail send still returns state true with the
                // creation message.
                response.state = transaccion.State == TransactionState.Ok;

                if (transaccion.State == TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);
                #endregion

                #region Obtener Usuarios Asignados a aprobar
                // On success, Crear's Result holds the id of the new approval, which the lookups
                // below take as their key.
                long aprobacionId = (long)transaccion.Result;
                transaccion = _aprobacionCotizacionBl.ListarUsuariosSiguientesPendientesPorAprobar<AprobacionCotizacionUsuarioAAprobar>(aprobacionId);
                if (transaccion.State == TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);
                List<AprobacionCotizacionUsuarioAAprobar> usuariosAAprobar = transaccion.Result as List<AprobacionCotizacionUsuarioAAprobar>;

                List<string> emails = new List<string>();
                // Each approver adds exactly one address: the corporate one when it is not null,
                // otherwise the personal one, even if that is null too.
                foreach (var x in usuariosAAprobar)
                {
                    if (x.CorreoEmpresarial != null)
                        emails.Add(x.CorreoEmpresarial);
                    else
                        emails.Add(x.CorreoPersonal);
                }
                #endregion

                #region Enviar Email

                #region Consultar Aprobacio
                transaccion = _aprobacionCotizacionBl.Consultar<AprobacionCotizacionEmailViewModel>(aprobacionId);
                if (transaccion.State == TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);

                AprobacionCotizacionEmailViewModel aprobacionEmailViewModel = transaccion.Result as AprobacionCotizacionEmailViewModel;
                #endregion

                // Passing Request.Url.Scheme makes Url.Action return an absolute URL, so the link
                // in the email leads back to the approval list from outside the site.
                aprobacionEmailViewModel.Link = Url.Action("Listar", "AprobacionCotizacion", new { area = "Produccion" }, Request.Url.Scheme);

                var body = Mail.RenderView("~/Areas/Produccion/Views/AprobacionCotizacion/CrearEmail.cshtml", aprobacionEmailViewModel, "~/Views/Shared/_LayoutMail.cshtml");
                // A single message goes to every collected address at once.
                transaccion = Mail.Enviar($"Solicitud para Aprobación de Cotizacion", body, emails, null);
                if (transaccion.State == TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);

                #endregion
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PRO-COTIZACION_APROBACION_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        [HasPermission("PRO-COTIZACION_APROBACION_LISTAR")]
        public ActionResult Listar(RequestDT request, long? estado)
        {
            var transaccion = _aprobacionCotizacionBl.Listar<AprobacionCotizacionViewModel>(request, estado);
            // error is filled from the transaction message before the state is checked, so the
            // reply carries that message whether or not the call failed.
            ResponseDT response = new ResponseDT() { error = transaccion.Message };

            if (transaccion.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PRO-COTIZACION_APROBACION_RESPONDER")]
        public ActionResult Responder(long id)
        {
            var model = new AprobacionCotizacionResponderViewModel()
            {
                AprobacionPresupuestoGrupoUsuarioId = id
            };

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-COTIZACION_APROBACION_RESPONDER")]
        public ActionResult Responder(AprobacionCotizacionResponderViewModel model)
        {
            ResponseP response = new ResponseP();
            
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                #region Actualizar Aprobacion
                Transaction transaccion = _aprobacionCotizacionBl.Responder(model);
                // Unlike Crear, state is not set here: every early return below leaves it unset,
                // and it becomes true only after all notification steps succeed.
                response.message = transaccion.Message;

                if (transaccion.State == TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);
                #endregion

                #region Enviar Correo
                // The answer the user picked decides the path: a rejection notifies one recipient
                // with a link to the budget, and any other answer checks the overall approval
                // status.
                if (model.AprobacionStatusId == (int)AprobacionBl.AprobacionStatus.Rechazada)
                {
                    // On success, Responder's Result holds the approval id, which the follow-up
                    // queries use.
                    long aprobacionId = (long)transaccion.Result;

                    transaccion = _aprobacionCotizacionBl.Consultar<AprobacionCotizacionRechazadaEmailViewModel>(aprobacionId);
                    if (transaccion.State == TransactionState.Error)
                        return Json(response, JsonRequestBehavior.AllowGet);
                    AprobacionCotizacionRechazadaEmailViewModel aprobacionCotizacionRechazadaEmailViewModel = transaccion.Result as AprobacionCotizacionRechazadaEmailViewModel;

                    aprobacionCotizacionRechazadaEmailViewModel.Link = Url.Action("Consultar", "Presupuesto", new { area = "Produccion", id = aprobacionCotizacionRechazadaEmailViewModel.PresupuestoId }, Request.Url.Scheme);

                    // Same address rule as the approver loops: the corporate email if present,
                    // otherwise the personal one.
                    string email = aprobacionCotizacionRechazadaEmailViewModel.CorreoEmpresarial ?? aprobacionCotizacionRechazadaEmailViewModel.CorreoPersonal;

                    var body = Mail.RenderView("~/Areas/Produccion/Views/AprobacionCotizacion/RechazadaEmail.cshtml", aprobacionCotizacionRechazadaEmailViewModel, "~/Views/Shared/_LayoutMail.cshtml");
                    transaccion = Mail.Enviar($"Cotizacion Rechazado", body, email, null);
                    if (transaccion.State == TransactionState.Error)
                        return Json(response, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    #region Verificar si ya se ha aprobado
                    long aprobacionId = (long)transaccion.Result;
                    // Reads the approval's overall status after this answer has been saved; the
                    // result can be null.
                    transaccion = _aprobacionCotizacionBl.ConsultarStatus(aprobacionId);
                    if (transaccion.State == TransactionState.Error)
                        return Json(response, JsonRequestBehavior.AllowGet);

                    long? statusActual = (long?)transaccion.Result;
                    #endregion

                    #region Verificar si aun no se ha aprobado
                    // Only an approval that has reached Aprobada as a whole triggers the final
                    // notice. For example, an Aprobada answer while other approvers are still
                    // pending leaves the overall status unchanged, so the else branch mails the
                    // next approvers instead.
                    if (statusActual != null && statusActual == (int)AprobacionBl.AprobacionStatus.Aprobada)
                    {
                        transaccion = _aprobacionCotizacionBl.Consultar<AprobacionCotizacionAprobadaEmailViewModel>(aprobacionId);
                        if (transaccion.State == TransactionState.Error)
                            return Json(response, JsonRequestBehavior.AllowGet);

                        AprobacionCotizacionAprobadaEmailViewModel aprobacionCotizacionAprobada = transaccion.Result as AprobacionCotizacionAprobadaEmailViewModel;

                        aprobacionCotizacionAprobada.Link = Url.Action("Consultar", "Presupuesto", new { area = "Produccion", id = aprobacionCotizacionAprobada.PresupuestoId }, Request.Url.Scheme);

                        string emailC = aprobacionCotizacionAprobada.CorreoEmpresarial ?? aprobacionCotizacionAprobada.CorreoPersonal;

                        var bodyC = Mail.RenderView("~/Areas/Produccion/Views/AprobacionCotizacion/AprobadaEmail.cshtml", aprobacionCotizacionAprobada, "~/Views/Shared/_LayoutMail.cshtml");
                        transaccion = Mail.Enviar($"Cotizacion Aprobado", bodyC, emailC, null);
                        if (transaccion.State == TransactionState.Error)
                            return Json(response, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        transaccion = _aprobacionCotizacionBl.ListarUsuariosSiguientesPendientesPorAprobar<AprobacionCotizacionUsuarioAAprobar>(aprobacionId);
                        if (transaccion.State == TransactionState.Error)
                            return Json(response, JsonRequestBehavior.AllowGet);
                        List<AprobacionCotizacionUsuarioAAprobar> usuariosAAprobar = transaccion.Result as List<AprobacionCotizacionUsuarioAAprobar>;
                        // When no approvers are pending, no mail is sent and the reply still
                        // reports success.
                        if (usuariosAAprobar.Count > 0)
                        {
                            List<string> emailsB = new List<string>();
                            foreach (var x in usuariosAAprobar)
                            {
                                if (x.CorreoEmpresarial != null)
                                    emailsB.Add(x.CorreoEmpresarial);
                                else
                                    emailsB.Add(x.CorreoPersonal);
                            }
                            #region Email
                            transaccion = _aprobacionCotizacionBl.Consultar<AprobacionCotizacionEmailViewModel>(aprobacionId);
                            if (transaccion.State == TransactionState.Error)
                                return Json(response, JsonRequestBehavior.AllowGet);

                            AprobacionCotizacionEmailViewModel aprobacionEmailViewModel = transaccion.Result as AprobacionCotizacionEmailViewModel;

                            // This link points to the approval list, matching the request email
                            // sent by Crear.
                            aprobacionEmailViewModel.Link = Url.Action("Listar", "AprobacionCotizacion", new { area = "Produccion" }, Request.Url.Scheme);

                            var body = Mail.RenderView("~/Areas/Produccion/Views/AprobacionCotizacion/CrearEmail.cshtml", aprobacionEmailViewModel, "~/Views/Shared/_LayoutMail.cshtml");
                            transaccion = Mail.Enviar($"Solicitud para Aprobación de Cotizacion", body, emailsB, null);
                            if (transaccion.State == TransactionState.Error)
                                return Json(response, JsonRequestBehavior.AllowGet);
                            #endregion
                        }
                    }
                    #endregion
                }
                // Reached only when the response was saved and every notification step for the
                // chosen branch succeeded.
                response.state = true;
                #endregion
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// This GET and the POST below carry no HasPermission attribute, so only the class-level
        /// authorization applies to them.
        /// </summary>
        public ActionResult ListarJerarquia(long id)
        {
            var model = new AprobacionCotizacionListarJerarquiaViewModel()
            {
                PresupuestoId = id
            };
            return PartialView(model);
        }

        [HttpPost]
        public ActionResult ListarJerarquia(long PresupuestoId, RequestDT request)
        {
            // Returns the approval hierarchy of one budget for a data table, following the same
            // Transaction-to-ResponseDT mapping as Listar.
            var transaccion = _aprobacionCotizacionBl.ListarJerarquia<AprobacionCotizacionJerarquiaViewModel>(PresupuestoId, request);
            ResponseDT response = new ResponseDT() { error = transaccion.Message };

            if (transaccion.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            // RecordsTotal and data are copied only on success; on error the reply carries just
            // the message in error.
            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
