/*
 * Handles the approval workflow for a legalization: opening an approval request, listing
 * approvals, answering one, and listing its approval hierarchy. Each POST action hands the bound
 * model to the shared AprobacionLegalizacionBl, turns its transaction result into a JSON reply,
 * and, after a successful save, sends email. Crear saves the request, looks up the next pending
 * approvers and the email data, and mails them. Responder saves the answer and then mails the
 * requester on rejection or final approval, or otherwise mails the next approvers. Every email
 * step uses the approval id returned by the save, so the save must come first.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using SelraVia.Areas.Produccion.Models;
using SelraVia.Helpers;
using BL.Produccion;
using PPE.Utils;

namespace SelraVia.Areas.Produccion.Controllers
{
    /// <summary>
    /// Both class-level filters apply to every action, including ListarJerarquia, which has no
    /// HasPermission attribute of its own.
    /// </summary>
    [AuthorizeP]
    [System.Web.Mvc.Authorize]
    public class AprobacionLegalizacionController : Controller
    {
        /// <summary>
        /// All actions share this one business object, built with the session model read when the
        /// controller is constructed.
        /// </summary>
        private AprobacionLegalizacionBl _aprobacionLegalizacionBl;

        public AprobacionLegalizacionController()
        {
            _aprobacionLegalizacionBl = new AprobacionLegalizacionBl(Sesion.GetSesionModel());
        }

        [HasPermission("PRO-LEGALIZACION_APROBACION_CREAR")]
        public ActionResult Crear(long id, long legalizacionId)
        {
            // The route id is the budget (presupuesto) id, while legalizacionId comes in
            // separately; both pre-fill the partial form so the POST can send them back.
            var model = new AprobacionLegalizacionCrearViewModel() { PresupuestoId = id, LegalizacionId = legalizacionId };
            return PartialView(model);
        }

        [HttpPost, ValidateAntiForgeryToken]
        [HasPermission("PRO-LEGALIZACION_APROBACION_CREAR")]
        public ActionResult Crear(AprobacionLegalizacionCrearViewModel model)
        {
            var response = new ResponseP();

            if (ModelState.IsValid)
            {                
                #region Guardar
                // On success, r.Result holds the id of the new approval, and the mail lookups
                // below use that id.
                var r = _aprobacionLegalizacionBl.Crear(model);
                response.message = r.Message;
                // state is set here from the save alone, so if a later lookup or mail step fails,
                // the client still gets true with the save message.
                response.state = r.State == TransactionState.Commited;
                if (r.State == TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);
                #endregion

                #region Consultar los usuarios a los que se envia el mail
                // Result is unboxed straight to long, so the business call must return a boxed
                // long here.
                var aprobacionPresupuestoId = (long)r.Result;
                // The generic type here has to match the 'as' cast two steps below; if it does
                // not, the cast yields null and the foreach throws.
                r = _aprobacionLegalizacionBl.ListarUsuariosSiguientesPendientesPorAprobar<AprobacionPresupuestoUsuarioAAprobar>(aprobacionPresupuestoId);
                if (r.State == TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);

                var usuariosAAprobar = r.Result as List<AprobacionPresupuestoUsuarioAAprobar>;

                var listCorreos = new List<string>();
                foreach (var item in usuariosAAprobar)
                {
                    // The corporate address is preferred; if it is null, the personal one is added
                    // as it is, even if that is null too. For example, {CorreoEmpresarial=null,
                    // CorreoPersonal="p"} adds "p".
                    if (item.CorreoEmpresarial != null)
                        listCorreos.Add(item.CorreoEmpresarial);
                    else
                        listCorreos.Add(item.CorreoPersonal);
                }
                #endregion
                #region Consultar info del correo
                r = _aprobacionLegalizacionBl.Consultar<AprobacionLegalizacionEmailViewModel>(aprobacionPresupuestoId);
                if (r.State == TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);

                var aprobacionPresupuesto = r.Result as AprobacionLegalizacionEmailViewModel;
                // The link is built as an absolute URL with the current request's scheme so that
                // it still works outside the site, inside the mail body.
                aprobacionPresupuesto.Link = Url.Action("Listar", "AprobacionLegalizacion", new { area = "Produccion" }, Request.Url.Scheme);
                #endregion
                #region Enviar email a los usuarios pendientes por aprobar
                // The Razor view and the mail layout are rendered into one HTML string, which
                // becomes the message body.
                string view = Mail.RenderView("~/Areas/Produccion/Views/AprobacionLegalizacion/CrearEmail.cshtml", (AprobacionLegalizacionEmailViewModel)aprobacionPresupuesto, "~/Views/Shared/_LayoutMail.cshtml");
                r = Mail.Enviar("Solicitud para Aprobación de Legalizacion", view, listCorreos);
                if (r.State == TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);
                #endregion
            }
            else
            {
                // Only the message is set on this branch, so state keeps whatever default
                // ResponseP has.
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PRO-LEGALIZACION_APROBACION_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost, HasPermission("PRO-LEGALIZACION_APROBACION_LISTAR")]
        public ActionResult Listar(RequestDT request, long? estado)
        {
            // estado is an optional status filter; null is passed through unchanged to the
            // business call.
            var r = _aprobacionLegalizacionBl.Listar<AprobacionLegalizacionViewModel>(request, estado);
            // The message is copied into error before the state check, so a successful reply also
            // carries whatever message the business layer returned.
            var response = new ResponseDT() { error = r.Message };

            if (r.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = r.RecordsTotal;
            // data gets the raw business result, which is serialized as it is for the grid.
            response.data = r.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PRO-LEGALIZACION_APROBACION_RESPONDER")]
        public ActionResult Responder(long id)
        {
            // The route id is the approval group-user id, which identifies whose answer is being
            // recorded.
            AprobacionLegalizacionResponderViewModel model = new AprobacionLegalizacionResponderViewModel { AprobacionPresupuestoGrupoUsuarioId = id };
            return PartialView(model);
        }

        [HttpPost, ValidateAntiForgeryToken]
        [HasPermission("PRO-LEGALIZACION_APROBACION_RESPONDER")]
        public ActionResult Responder(AprobacionLegalizacionResponderViewModel model)
        {
            var response = new ResponseP();

            if (ModelState.IsValid)
            {
                #region Guardar
                var r = _aprobacionLegalizacionBl.Responder(model);
                // Unlike in Crear, state stays unset until the very end, so any failure below
                // reports false even though the answer has already been saved.
                response.message = r.Message;
                if (r.State == TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);
                #endregion

                #region Si rechaza envia email
                // GetHashCode on an enum value returns its underlying integer, so this compares
                // the submitted status id with the Rechazada value.
                if (model.AprobacionStatusId == AprobacionBl.AprobacionStatus.Rechazada.GetHashCode())
                {
                    // The save returns the approval id in both branches, and all the follow-up
                    // lookups key on it.
                    var aprobacionPresupuestoId = (long)r.Result;
                    r = _aprobacionLegalizacionBl.Consultar<AprobacionLegalizacionRechazadaEmailViewModel>(aprobacionPresupuestoId);
                    if (r.State == TransactionState.Error)
                        return Json(response, JsonRequestBehavior.AllowGet);

                    var aprobacionPresupuesto = r.Result as AprobacionLegalizacionRechazadaEmailViewModel;
                    aprobacionPresupuesto.Link = Url.Action("Listar", "AprobacionLegalizacion", new { area = "Produccion" }, Request.Url.Scheme);

                    // Only one address is sent here, not a list: the corporate mail of the record
                    // Consultar returns or, if that is null, its personal mail.
                    var listCorreos = aprobacionPresupuesto.CorreoEmpresarial ?? aprobacionPresupuesto.CorreoPersonal;
                    var view = Mail.RenderView("~/Areas/Produccion/Views/AprobacionLegalizacion/RechazadaEmail.cshtml", (AprobacionLegalizacionRechazadaEmailViewModel)aprobacionPresupuesto, "~/Views/Shared/_LayoutMail.cshtml");
                    r = Mail.Enviar("Legalización Rechazada", view, listCorreos);
                    if (r.State == TransactionState.Error)
                        return Json(response, JsonRequestBehavior.AllowGet);
                }
                #endregion
                #region Si aprueba y continuan pendientes envia email
                else
                {
                    var aprobacionPresupuestoId = (long)r.Result;
                    // This reads the approval's overall status after the answer was stored, which
                    // decides whether the process is finished.
                    r = _aprobacionLegalizacionBl.ConsultarStatus(aprobacionPresupuestoId);
                    if (r.State == TransactionState.Error)
                        return Json(response, JsonRequestBehavior.AllowGet);

                    // A null status counts as not approved and takes the else branch, where the
                    // remaining approvers are mailed.
                    var aprobacionStatusId = (long?)r.Result;
                    // Si la aprobacion quedo aprobada enviar email de aprobacion
                    // De lo contrario enviar email a los aprobadores restantes
                    if (aprobacionStatusId.HasValue && aprobacionStatusId.Value == AprobacionBl.AprobacionStatus.Aprobada.GetHashCode())
                    {
                        #region Enviar Email de Aprobación
                        r = _aprobacionLegalizacionBl.Consultar<AprobacionLegalizacionAprobadaEmailViewModel>(aprobacionPresupuestoId);
                        if (r.State == TransactionState.Error)
                            return Json(response, JsonRequestBehavior.AllowGet);

                        var aprobacionPresupuesto = r.Result as AprobacionLegalizacionAprobadaEmailViewModel;
                        aprobacionPresupuesto.Link = Url.Action("Listar", "AprobacionLegalizacion", new { area = "Produccion" }, Request.Url.Scheme);

                        // As in the rejection branch, the recipient is a single address from the
                        // Consultar record, corporate first and personal second.
                        var listCorreos = aprobacionPresupuesto.CorreoEmpresarial ?? aprobacionPresupuesto.CorreoPersonal;
                        var view = Mail.RenderView("~/Areas/Produccion/Views/AprobacionLegalizacion/AprobadaEmail.cshtml", (AprobacionLegalizacionAprobadaEmailViewModel)aprobacionPresupuesto, "~/Views/Shared/_LayoutMail.cshtml");
                        r = Mail.Enviar("Legalización Aprobada", view, listCorreos);
                        if (r.State == TransactionState.Error)
                            return Json(response, JsonRequestBehavior.AllowGet);
                        #endregion
                    }
                    else
                    {
                        #region Enviar Email de solicitud de aprobación
                        r = _aprobacionLegalizacionBl.ListarUsuariosSiguientesPendientesPorAprobar<AprobacionLegalizacionUsuarioAAprobar>(aprobacionPresupuestoId);
                        if (r.State == TransactionState.Error)
                            return Json(response, JsonRequestBehavior.AllowGet);

                        var usuariosAAprobar = r.Result as List<AprobacionLegalizacionUsuarioAAprobar>;

                        // If nobody is left pending, no mail is sent and the action still finishes
                        // with state true.
                        if (usuariosAAprobar.Count > 0)
                        {
                            var listCorreos = new List<string>();
                            // Addresses are chosen the same way as in Crear: corporate mail if
                            // present, otherwise personal.
                            foreach (var item in usuariosAAprobar)
                            {
                                if (item.CorreoEmpresarial != null)
                                    listCorreos.Add(item.CorreoEmpresarial);
                                else
                                    listCorreos.Add(item.CorreoPersonal);
                            }

                            r = _aprobacionLegalizacionBl.Consultar<AprobacionLegalizacionEmailViewModel>(aprobacionPresupuestoId);
                            if (r.State == TransactionState.Error)
                                return Json(response, JsonRequestBehavior.AllowGet);

                            var aprobacionLegalizacion = r.Result as AprobacionLegalizacionEmailViewModel;
                            aprobacionLegalizacion.Link = Url.Action("Listar", "AprobacionLegalizacion", new { area = "Produccion" }, Request.Url.Scheme);

                            var view = Mail.RenderView("~/Areas/Produccion/Views/AprobacionLegalizacion/CrearEmail.cshtml", (AprobacionLegalizacionEmailViewModel)aprobacionLegalizacion, "~/Views/Shared/_LayoutMail.cshtml");
                            r = Mail.Enviar("Solicitud para Aprobación de Legalización", view, listCorreos);
                            if (r.State == TransactionState.Error)
                                return Json(response, JsonRequestBehavior.AllowGet);
                        }
                        #endregion
                    }
                }
                #endregion
                // This line is reached only when every step that ran succeeded, so true here means
                // the save and all its mails went through.
                response.state = true;
            }
            else
            {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// id is the legalization id, which is placed in the model so the hierarchy grid can post
        /// it back.
        /// </summary>
        public ActionResult ListarJerarquia(long id)
        {
            var model = new AprobacionLegalizacionListarJerarquiaViewModel { LegalizacionId = id };
            return PartialView(model);
        }

        [HttpPost]
        public ActionResult ListarJerarquia(long legalizacionId, RequestDT request)
        {
            // The hierarchy is filtered by legalization and paged or sorted by the grid request;
            // the reply has the same shape as Listar.
            var r = _aprobacionLegalizacionBl.ListarJerarquia<AprobacionLegalizacionJerarquiaViewModel>(legalizacionId, request);
            var response = new ResponseDT() { error = r.Message };

            if (r.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = r.RecordsTotal;
            response.data = r.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
