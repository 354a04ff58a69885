/*
 * Runs the approval flow for cancelling a Presupuesto. Crear opens a cancellation request and
 * mails its first pending approvers; Responder records one approver's answer and then mails either
 * a rejection notice, a cancelled notice once the request's status becomes Aprobada, or the next
 * pending approvers. Listar and ListarJerarquia return table rows. All data work goes through one
 * business object built from the session, and the controller turns each Transaction into JSON.
 * Each step needs the id returned by the step before it, and the first step that fails ends the
 * action.
 */
using BL.Produccion;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;
using SelraVia.Helpers;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion.Controllers
{
    /// <summary>
    /// Both attributes apply to every action, so ListarJerarquia, which has no HasPermission of its
    /// own, is still guarded by them.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class AprobacionCancelacionPresupuestoController : Controller
    {
        /// <summary>
        /// Set once in the constructor and used by every action; it holds the session model read
        /// when the controller was built.
        /// </summary>
        private  AprobacionCancelacionPresupuestoBl _AprobacionCancelacionPresupuestoBl;
        public AprobacionCancelacionPresupuestoController()
        {
            // The session is read in the constructor, so it must already be available when MVC
            // creates the controller.
            _AprobacionCancelacionPresupuestoBl = new AprobacionCancelacionPresupuestoBl(Sesion.GetSesionModel());
        }

        // GET: Produccion/AprobacionCancelacionPresupuesto/Crear/1
        [HasPermission("PRO-PRESUPUESTO_CANCELACION_SOLICITUD_CREAR")]
        public ActionResult Crear(long id)
        {
            // Only the Presupuesto id is put in the form model; the user fills in the other fields
            // in the partial view.
            AprobacionCancelacionPresupuestoCrearViewModel model = new AprobacionCancelacionPresupuestoCrearViewModel() {
                PresupuestoId = id
            };

            return PartialView(model);
        }


        // POST: Produccion/AprobacionCancelacionPresupuesto/Crear
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-PRESUPUESTO_CANCELACION_SOLICITUD_CREAR")]
        public ActionResult Crear(AprobacionCancelacionPresupuestoCrearViewModel model)
        {
            // state starts false, so any early return below reports failure unless a step has
            // already set it.
            ResponseP response = new ResponseP();
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            // On success, Result holds the new request's id as a boxed long, which is unboxed
            // below.
            Transaction transaction = _AprobacionCancelacionPresupuestoBl.Crear(model);
            response.message = transaction.Message;
            // state is set here from the creation result, so a later failure in listing approvers
            // or sending mail returns the same state and message; the request is not undone.
            response.state = transaction.State == TransactionState.Ok;
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            long aprobacionCancelacionPresupuestoId = (long)transaction.Result;
            // Finds the approvers whose turn comes next for the new request; their addresses
            // become the mail recipients.
            transaction = _AprobacionCancelacionPresupuestoBl.ListarUsuariosSiguientesPendientesPorAprobar<AprobacionCancelacionPresupuestoUsuarioAAprobar>(aprobacionCancelacionPresupuestoId);
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            List<AprobacionCancelacionPresupuestoUsuarioAAprobar> usuarios = transaction.Result as List<AprobacionCancelacionPresupuestoUsuarioAAprobar>;
            List<string> emails = new List<string>();
            // Prefers the corporate address and falls back to the personal one. A user with both
            // null adds a null entry to the list.
            foreach (AprobacionCancelacionPresupuestoUsuarioAAprobar usuario in usuarios)
            {
                if (usuario.CorreoEmpresarial != null)
                    emails.Add(usuario.CorreoEmpresarial);
                else
                    emails.Add(usuario.CorreoPersonal);
            }
            
            // Loads the request again, shaped for the email template, so the mail shows the stored
            // data and not only what was posted.
            transaction = _AprobacionCancelacionPresupuestoBl.Consultar<AprobacionCancelacionPresupuestoEmailViewModel>(aprobacionCancelacionPresupuestoId);
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            AprobacionCancelacionPresupuestoEmailViewModel viewModel = transaction.Result as AprobacionCancelacionPresupuestoEmailViewModel;
            // Passing the request scheme makes Url.Action return an absolute URL, which a link
            // inside an email needs; a relative path would not resolve outside the site.
            viewModel.Link = Url.Action("Listar", "AprobacionCancelacionPresupuesto", new { area = "Produccion" }, Request.Url.Scheme);

            // Renders the Razor view with the mail layout into an HTML string that becomes the
            // message body.
            string view = Helpers.Mail.RenderView("~/Areas/Produccion/Views/AprobacionCancelacionPresupuesto/CrearEmail.cshtml", viewModel, "~/Views/Shared/_LayoutMail.cshtml");

            transaction = Helpers.Mail.Enviar("Solicitud para Aprobar Cancelación de Presupuesto", view, emails);
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            return Json(response, JsonRequestBehavior.AllowGet);
        }


        // GET: Produccion/AprobacionCancelacionPresupuesto/Listar
        [HasPermission("PRO-PRESUPUESTO_CANCELACION_SOLICITUD_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        // POST: Produccion/AprobacionCancelacionPresupuesto/Listar
        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_CANCELACION_SOLICITUD_LISTAR")]
        public ActionResult Listar(RequestDT request, long? estado)
        {
            // estado is optional; a null value is passed to the business layer unchanged.
            Transaction transaction = _AprobacionCancelacionPresupuestoBl.Listar<AprobacionCancelacionPresupuestoViewModel>(request, estado);
            // error always carries the transaction message, including on success, so the client
            // receives whatever text the business layer returned.
            ResponseDT responseDT = new ResponseDT() {
                error = transaction.Message
            };
            if (transaction.State == TransactionState.Error)
                return Json(responseDT, JsonRequestBehavior.AllowGet);

            // recordsTotal and data are filled only on success; on error the client gets the
            // default values with the error text.
            responseDT.recordsTotal = transaction.RecordsTotal;
            responseDT.data = transaction.Result;

            return Json(responseDT, JsonRequestBehavior.AllowGet);
        }

        // GET: Produccion/AprobacionCancelacionPresupuesto/Responder/2
        [HasPermission("PRO-PRESUPUESTO_CANCELACION_SOLICITUD_RESPONDER")]
        public ActionResult Responder(long id)
        {
            // The id here is the row linking an approver group or user to the request, not the
            // Presupuesto id.
            AprobacionCancelacionPresupuestoResponderViewModel model = new AprobacionCancelacionPresupuestoResponderViewModel()
            {
                AprobacionCancelacionPresupuestoGrupoUsuarioId = id
            };
            return PartialView(model);
        }

        // POST: Produccion/AprobacionCancelacionPresupuesto/Responder
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-PRESUPUESTO_CANCELACION_SOLICITUD_RESPONDER")]
        public ActionResult Responder(AprobacionCancelacionPresupuestoResponderViewModel model)
        {
            // Unlike Crear, state is set to true only at the very end, so any failed step,
            // including a mail step, reports failure.
            ResponseP response = new ResponseP();
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            // Result holds the cancellation request's id; both branches below unbox it.
            Transaction transaction = _AprobacionCancelacionPresupuestoBl.Responder(model);
            response.message = transaction.Message;
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            // ENVIAR AL GENERADOR EL CORREO DE APROBACIÓN RECHAZADA
            if (model.AprobacionStatusId == (int)AprobacionBl.AprobacionStatus.Rechazada)
            {
                // Rejection ends the flow: only the one address on the consulted record is mailed,
                // and no further approvers are looked up.
                long aprobacionCancelacionPresupuestoId = (long)transaction.Result;
                transaction = _AprobacionCancelacionPresupuestoBl.Consultar<AprobacionCancelacionPresupuestoRechazadaEmailViewModel>(aprobacionCancelacionPresupuestoId);
                if (transaction.State == TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);

                AprobacionCancelacionPresupuestoRechazadaEmailViewModel viewModel = transaction.Result as AprobacionCancelacionPresupuestoRechazadaEmailViewModel;
                // Links to the Presupuesto itself, not to the approval list, because the recipient
                // has nothing left to approve.
                viewModel.Link = Url.Action("Consultar", "Presupuesto", new { area = "Produccion", id = viewModel.PresupuestoId }, Request.Url.Scheme);

                // Falls back to the personal address when the corporate one is null.
                string email = viewModel.CorreoEmpresarial ?? viewModel.CorreoPersonal;
                string view = Helpers.Mail.RenderView("~/Areas/Produccion/Views/AprobacionCancelacionPresupuesto/RechazadaEmail.cshtml", viewModel, "~/Views/Shared/_LayoutMail.cshtml");
                transaction = Helpers.Mail.Enviar("Solicitud para Cancelación de Presupuesto Rechazada", view, email);
                if (transaction.State == TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);
            }
            else // ENVIAR A LOS SIGUIENTES USUARIOS EL CORREO PARA APROBAR LA CANCELACIÓN DEL PRESUPUESTO
            {
                long aprobacionCancelacionImpuestoId = (long)transaction.Result;
                // Reads the request's overall status after this answer to decide whether the chain
                // has finished or more approvers must act.
                transaction = _AprobacionCancelacionPresupuestoBl.ConsultarStatus(aprobacionCancelacionImpuestoId);
                if (transaction.State == TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);

                // A null status fails the Aprobada test, so the flow goes on to the next
                // approvers.
                long? aprobacionStatusId = (long?)transaction.Result;
                // Example: if this answer was the last approval needed and the status returned
                // equals Aprobada, only the cancelled notice is sent; any other value leads to the
                // next approvers.
                if (aprobacionStatusId.HasValue && aprobacionStatusId.Value == (int)AprobacionBl.AprobacionStatus.Aprobada)
                {
                    // GENERAR EMAIL DE QUE YA SE CANCELO DEL PRESUPUESTO
                    transaction = _AprobacionCancelacionPresupuestoBl.Consultar<AprobacionCancelacionPresupuestoAprobadaEmailViewModel>(aprobacionCancelacionImpuestoId);
                    if (transaction.State == TransactionState.Error)
                        return Json(response, JsonRequestBehavior.AllowGet);

                    AprobacionCancelacionPresupuestoAprobadaEmailViewModel viewModel = transaction.Result as AprobacionCancelacionPresupuestoAprobadaEmailViewModel;
                    viewModel.Link = Url.Action("Consultar", "Presupuesto", new { area = "Produccion", id = viewModel.PresupuestoId }, Request.Url.Scheme);

                    string email = viewModel.CorreoEmpresarial ?? viewModel.CorreoPersonal;
                    string view = Helpers.Mail.RenderView("~/Areas/Produccion/Views/AprobacionCancelacionPresupuesto/AprobadaEmail.cshtml", viewModel, "~/Views/Shared/_LayoutMail.cshtml");
                    // Sent to the single address on the request record, not to the approvers.
                    transaction = Helpers.Mail.Enviar("Presupuesto Cancelado", view, email);
                    if (transaction.State == TransactionState.Error)
                        return Json(response, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    // The same lookup as in Crear, now returning the approvers after the ones who
                    // have already answered.
                    transaction = _AprobacionCancelacionPresupuestoBl.ListarUsuariosSiguientesPendientesPorAprobar<AprobacionCancelacionPresupuestoUsuarioAAprobar>(aprobacionCancelacionImpuestoId);
                    if (transaction.State == TransactionState.Error)
                        return Json(response, JsonRequestBehavior.AllowGet);

                    List<AprobacionCancelacionPresupuestoUsuarioAAprobar> usuarios = transaction.Result as List<AprobacionCancelacionPresupuestoUsuarioAAprobar>;
                    // With no one left to notify, no mail is sent and the action still ends with
                    // state true.
                    if (usuarios.Count > 0)
                    {
                        List<string> emails = new List<string>();
                        foreach (AprobacionCancelacionPresupuestoUsuarioAAprobar usuario in usuarios)
                        {
                            if (usuario.CorreoEmpresarial != null)
                                emails.Add(usuario.CorreoEmpresarial);
                            else
                                emails.Add(usuario.CorreoPersonal);
                        }

                        // Uses the same email model and template as Crear, so the next approvers
                        // get the same request message as the first ones.
                        transaction = _AprobacionCancelacionPresupuestoBl.Consultar<AprobacionCancelacionPresupuestoEmailViewModel>(aprobacionCancelacionImpuestoId);
                        if (transaction.State == TransactionState.Error)
                            return Json(response, JsonRequestBehavior.AllowGet);

                        AprobacionCancelacionPresupuestoEmailViewModel viewModel = transaction.Result as AprobacionCancelacionPresupuestoEmailViewModel;
                        viewModel.Link = Url.Action("Listar", "AprobacionCancelacionPresupuesto", new { area = "Produccion" }, Request.Url.Scheme);

                        string view = Helpers.Mail.RenderView("~/Areas/Produccion/Views/AprobacionCancelacionPresupuesto/CrearEmail.cshtml", viewModel, "~/Views/Shared/_LayoutMail.cshtml");

                        transaction = Helpers.Mail.Enviar("Solicitud para Aprobar Cancelación de Presupuesto", view, emails);
                        if (transaction.State == TransactionState.Error)
                            return Json(response, JsonRequestBehavior.AllowGet);
                    }
                }
            }

            // Reached only when every step on the chosen path succeeded.
            response.state = true;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the partial view for the approval hierarchy of one Presupuesto; its rows are
        /// loaded by the POST overload.
        /// </summary>
        public ActionResult ListarJerarquia(long id)
        {
            AprobacionCancelacionPresupuestoListarJerarquiaViewModel model = new AprobacionCancelacionPresupuestoListarJerarquiaViewModel() {
                PresupuestoId = id
            };
            return PartialView(model);
        }

        [HttpPost]
        public ActionResult ListarJerarquia(long presupuestoId, RequestDT request)
        {
            // Rows are filtered by presupuestoId and paged or sorted according to request inside
            // the business layer.
            Transaction transaction = _AprobacionCancelacionPresupuestoBl.ListarJerarquia<AprobacionCancelacionPresupuestoJerarquiaViewModel>(presupuestoId, request);
            ResponseDT responseDT = new ResponseDT()
            {
                error = transaction.Message
            };
            if (transaction.State == TransactionState.Error)
                return Json(responseDT, JsonRequestBehavior.AllowGet);

            // Same response shape as Listar: counts and rows are set only when the transaction did
            // not fail.
            responseDT.recordsTotal = transaction.RecordsTotal;
            responseDT.data = transaction.Result;

            return Json(responseDT, JsonRequestBehavior.AllowGet);   
        }
    }
}
