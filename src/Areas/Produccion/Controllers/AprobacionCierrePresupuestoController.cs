/*
 * Drives the budget-closure approval flow: creating a request, listing requests and the approval
 * hierarchy of a budget, and recording each approver's answer. After a successful create or
 * answer, the controller picks who to notify from business lookups keyed by the approval id the
 * save returns. It then renders a mail view inside the shared mail layout and sends it. Each step
 * returns a PPE.Transaction, and a failed notification step returns the reply built so far instead
 * of going on. The create and respond posts set response.state at different points, which decides
 * what the client sees when mailing fails.
 */
using BL.Gestion;
using SelraVia.Helpers;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using BL.Produccion;
using SelraVia.Areas.Produccion.Models;

namespace SelraVia.Areas.Produccion.Controllers
{
    using PPE = PPE.Utils;
    [AuthorizeP]
    [Authorize]
    public class AprobacionCierrePresupuestoController : Controller
    {
        /// <summary>
        /// Created in the constructor from the current session model and shared by all actions of
        /// this controller instance.
        /// </summary>
        private AprobacionCierrePresupuestoBl _AprobacionCierrePresupuestoBl;

        public AprobacionCierrePresupuestoController()
        {
            _AprobacionCierrePresupuestoBl = new AprobacionCierrePresupuestoBl(Sesion.GetSesionModel());
        }

        #region Crear
        [HasPermission("PRO-PRESUPUESTO_CIERRE_SOLICITUD_CREAR")]
        public ActionResult Crear(long id)
        {
            // Only carries the budget id into the partial form; the post reads it back from the
            // model.
            AprobacionCierrePresupuestoCrearViewModel model = new AprobacionCierrePresupuestoCrearViewModel()
            {
                PresupuestoId = id
            };

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-PRESUPUESTO_CIERRE_SOLICITUD_CREAR")]
        public ActionResult Crear(AprobacionCierrePresupuestoCrearViewModel model)
        {
            PPE.ResponseP response = new PPE.ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                PPE.Transaction transaction = _AprobacionCierrePresupuestoBl.Crear(model);
                response.message = transaction.Message;
                // state and message are set from the save before any mail work, so the reply after
                // a notification failure is the same as after full success.
                response.state = transaction.State == PPE.TransactionState.Ok;

                if (transaction.State == PPE.TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);

                // Envío de notificación
                long aprobacionId = (long)transaction.Result;
                // Crear's Result is unboxed to long as the new approval id, so it must hold a
                // boxed long; unboxing any other type throws InvalidCastException. The next
                // approvers are then fetched for that id.
                transaction = _AprobacionCierrePresupuestoBl.ListarUsuariosSiguientesPendientesPorAprobar<AprobacionCierrePresupuestoUsuarioAAprobar>(aprobacionId);
                if (transaction.State == PPE.TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);
                List<AprobacionCierrePresupuestoUsuarioAAprobar> usuarios = transaction.Result as List<AprobacionCierrePresupuestoUsuarioAAprobar>;
                List<string> emailsToSend = new List<string>();
                // Each approver gives one address: the business mail if not null, else the
                // personal one, which is added even when it is null too. For example, users (a, b)
                // and (null, c), given as (business, personal), yield [a, c].
                foreach(var usuario in usuarios)
                {
                    if (usuario.CorreoEmpresarial != null)
                        emailsToSend.Add(usuario.CorreoEmpresarial);
                    else
                        emailsToSend.Add(usuario.CorreoPersonal);
                }
                // The mail body data comes from a separate lookup of the same approval id, not
                // from the posted form.
                transaction = _AprobacionCierrePresupuestoBl.Consultar<AprobacionCierrePresupuestoEmailViewModel>(aprobacionId);
                if (transaction.State == PPE.TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);
                AprobacionCierrePresupuestoEmailViewModel data = transaction.Result as AprobacionCierrePresupuestoEmailViewModel;
                // Passing the request scheme makes Url.Action return an absolute URL, which a link
                // inside an email needs; it points to the approval list.
                data.Link = Url.Action("Listar", "AprobacionCierrePresupuesto", new { area = "Produccion" }, Request.Url.Scheme);
                string viewMail = Mail.RenderView("~/Areas/Produccion/Views/AprobacionCierrePresupuesto/CrearEmail.cshtml", data, "~/Views/Shared/_LayoutMail.cshtml");
                // All pending approvers get one mail addressed to the whole list.
                transaction = Mail.Enviar("Solicitud para Aprobación de Presupuesto", viewMail, emailsToSend);
                if (transaction.State == PPE.TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);
                // fin de envío notificación
            }
            
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Listar
        [HasPermission("PRO-PRESUPUESTO_CIERRE_SOLICITUD_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_CIERRE_SOLICITUD_LISTAR")]
        public ActionResult Listar(PPE.RequestDT request, long? estado)
        {
            // Filtered by the optional estado; as in other list actions, error always holds the
            // message and recordsTotal and data are filled only on success.
            PPE.Transaction transaction = _AprobacionCierrePresupuestoBl.Listar<AprobacionCierrePresupuestoViewModel>(request, estado);
            PPE.ResponseDT response = new PPE.ResponseDT()
            {
                error = transaction.Message,
            };

            if (transaction.State == PPE.TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Responder
        [HasPermission("PRO-PRESUPUESTO_CIERRE_SOLICITUD_RESPONDER")]
        public ActionResult Responder(long id)
        {
            // The id is the approval-group-user row being answered, not the budget id.
            AprobacionCierrePresupuestoResponderViewModel model = new AprobacionCierrePresupuestoResponderViewModel()
            {
                AprobacionCierrePresupuestoGrupoUsuarioId = id
            };

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-PRESUPUESTO_CIERRE_SOLICITUD_RESPONDER")]
        public ActionResult Responder(AprobacionCierrePresupuestoResponderViewModel model)
        {
            PPE.ResponseP response = new PPE.ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // The Result of Responder is later unboxed to long as the approval id in both
                // branches below.
                PPE.Transaction transaction = _AprobacionCierrePresupuestoBl.Responder(model);
                response.message = transaction.Message;

                // If the save fails, state stays as constructed and only the message is returned.
                if (transaction.State == PPE.TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);

                // Envío de notificación
                if(model.AprobacionStatusId == (int)AprobacionBl.AprobacionStatus.Rechazada)
                {
                    // A rejection notifies only the person on the consulted approval record, with
                    // a link to the budget; no further approvers are contacted.
                    long aprobacionId = (long)transaction.Result;
                    transaction = _AprobacionCierrePresupuestoBl.Consultar<AprobacionCierrePresupuestoRechazadaEmailViewModel>(aprobacionId);
                    if (transaction.State == PPE.TransactionState.Error)
                        return Json(response, JsonRequestBehavior.AllowGet);
                    AprobacionCierrePresupuestoRechazadaEmailViewModel data = transaction.Result as AprobacionCierrePresupuestoRechazadaEmailViewModel;
                    data.Link = Url.Action("Consultar", "Presupuesto", new { area = "Produccion", id = data.PresupuestoId }, Request.Url.Scheme);
                    // ?? picks the business mail when not null, otherwise the personal one, which
                    // may itself be null.
                    string email = data.CorreoEmpresarial ?? data.CorreoPersonal;
                    string viewMail = Mail.RenderView("~/Areas/Produccion/Views/AprobacionCierrePresupuesto/RechazadaEmail.cshtml", data, "~/Views/Shared/_LayoutMail.cshtml");
                    transaction = Mail.Enviar("Presupuesto Rechazado", viewMail, email);
                    if (transaction.State == PPE.TransactionState.Error)
                        return Json(response, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    // For any other answer, the approval's overall status is read back after the
                    // save to choose between an approved notice and a request to the next
                    // approvers.
                    long aprobacionId = (long)transaction.Result;
                    transaction = _AprobacionCierrePresupuestoBl.ConsultarStatus(aprobacionId);
                    if (transaction.State == PPE.TransactionState.Error)
                        return Json(response, JsonRequestBehavior.AllowGet);
                    // Result is cast to long?, so a null status or any status other than Aprobada
                    // falls to the next-approvers branch.
                    long? estado = (long?)transaction.Result;
                    if (estado.HasValue && estado.Value == (int)AprobacionBl.AprobacionStatus.Aprobada) {
                        transaction = _AprobacionCierrePresupuestoBl.Consultar<AprobacionCierrePresupuestoAprobadaEmailViewModel>(aprobacionId);
                        if (transaction.State == PPE.TransactionState.Error)
                            return Json(response, JsonRequestBehavior.AllowGet);
                        AprobacionCierrePresupuestoAprobadaEmailViewModel data = transaction.Result as AprobacionCierrePresupuestoAprobadaEmailViewModel;
                        // Links to the budget itself by its id, rather than to the approval list.
                        data.Link = Url.Action("Consultar", "Presupuesto", new { area = "Produccion", id = data.PresupuestoId }, Request.Url.Scheme);
                        string email = data.CorreoEmpresarial ?? data.CorreoPersonal;
                        string viewMail = Mail.RenderView("~/Areas/Produccion/Views/AprobacionCierrePresupuesto/AprobadaEmail.cshtml", data, "~/Views/Shared/_LayoutMail.cshtml");
                        transaction = Mail.Enviar("Presupuesto Aprobado", viewMail, email);
                        if (transaction.State == PPE.TransactionState.Error)
                            return Json(response, JsonRequestBehavior.AllowGet);
                    }
                    else
                    {
                        transaction = _AprobacionCierrePresupuestoBl.ListarUsuariosSiguientesPendientesPorAprobar<AprobacionCierrePresupuestoUsuarioAAprobar>(aprobacionId);
                        if (transaction.State == PPE.TransactionState.Error)
                            return Json(response, JsonRequestBehavior.AllowGet);
                        List<AprobacionCierrePresupuestoUsuarioAAprobar> usuarios = transaction.Result as List<AprobacionCierrePresupuestoUsuarioAAprobar>;
                        // With no remaining approvers no mail is sent, and the answer still ends
                        // with state true.
                        if (usuarios.Count > 0)
                        {
                            List<string> emailsToSend = new List<string>();
                            foreach (var usuario in usuarios)
                            {
                                if (usuario.CorreoEmpresarial != null)
                                    emailsToSend.Add(usuario.CorreoEmpresarial);
                                else
                                    emailsToSend.Add(usuario.CorreoPersonal);
                            }
                            transaction = _AprobacionCierrePresupuestoBl.Consultar<AprobacionCierrePresupuestoEmailViewModel>(aprobacionId);
                            if (transaction.State == PPE.TransactionState.Error)
                                return Json(response, JsonRequestBehavior.AllowGet);
                            AprobacionCierrePresupuestoEmailViewModel data = transaction.Result as AprobacionCierrePresupuestoEmailViewModel;
                            data.Link = Url.Action("Listar", "AprobacionCierrePresupuesto", new { area = "Produccion" }, Request.Url.Scheme);
                            string viewMail = Mail.RenderView("~/Areas/Produccion/Views/AprobacionCierrePresupuesto/CrearEmail.cshtml", data, "~/Views/Shared/_LayoutMail.cshtml");
                            transaction = Mail.Enviar("Solicitud para Aprobación de Presupuesto", viewMail, emailsToSend);
                            if (transaction.State == PPE.TransactionState.Error)
                                return Json(response, JsonRequestBehavior.AllowGet);
                        }
                    }
                }
                // fin de envío notificación
                response.state = true;
            }
            

            // state is true here only when the save and every notification step for this answer
            // succeeded; any earlier return leaves it as constructed, unlike Crear.
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion
        #region Listar Jerarquia
        public ActionResult ListarJerarquia(long id)
        {
            // Only carries the budget id into the partial; the hierarchy rows are loaded by the
            // post below.
            AprobacionCierrePresupuestoListarJerarquiaViewModel model = new AprobacionCierrePresupuestoListarJerarquiaViewModel()
            {
                PresupuestoId = id
            };

            return PartialView(model);
        }

        [HttpPost]
        public ActionResult ListarJerarquia(long presupuestoId, PPE.RequestDT request)
        {
            // Lists the approval hierarchy of one budget, paged by the request, in the same reply
            // shape as Listar.
            PPE.Transaction transaction = _AprobacionCierrePresupuestoBl.ListarJerarquia<AprobacionCierrePresupuestoJerarquiaViewModel>(presupuestoId, request);
            PPE.ResponseDT response = new PPE.ResponseDT()
            {
                error = transaction.Message,
            };

            if (transaction.State == PPE.TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
