/*
 * Handles the approval workflow for an advance (anticipo): opening an approval request, listing
 * approvals for a data grid, recording an approver's response, and showing the approval hierarchy.
 * Every action passes its work to the business object built in the constructor, checks the
 * returned transaction's State and answers with JSON or a view. Creating and responding also send
 * email: the approval id returned by the business call is used to look up recipients and email
 * data, a Razor view is rendered to HTML, and Mail.Enviar sends it. Every email lookup depends on
 * that id, so recording the step must come first.
 */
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
    /// These class-level filters apply to every action, including both ListarJerarquia actions,
    /// which carry no HasPermission attribute of their own.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class AprobacionAnticipoController : Controller
    {
        /// <summary>
        /// Shared by all actions of this controller instance.
        /// </summary>
        private BL.Produccion.AprobacionAnticipoBl _aprobacionAnticipoBl;
        public AprobacionAnticipoController()
        {
            // The session model is read when the controller is constructed, so the business object
            // works with the session of the request that created this controller.
            _aprobacionAnticipoBl = new BL.Produccion.AprobacionAnticipoBl(Sesion.GetSesionModel());
        }

        /// <summary>
        /// GET: returns the creation form as a partial view, with the route id stored as
        /// PresupuestoId and the advance id prefilled.
        /// </summary>
        [HasPermission("PRO-ANTICIPO_APROBACION_CREAR")]
        public ActionResult Crear(long id, long anticipoId)
        {
            var model = new AprobacionAnticipoCrearViewModel { PresupuestoId = id, AnticipoId = anticipoId };
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-ANTICIPO_APROBACION_CREAR")]
        public ActionResult Crear(AprobacionAnticipoCrearViewModel model)
        {
            // Only message and state are filled in for the client.
            var response = new ResponseP();
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
                return Json(response, JsonRequestBehavior.AllowGet);
            }
           

             // On success, Result holds the new approval's id as a boxed long, which is unboxed
             // below.
             var transaction = _aprobacionAnticipoBl.Crear(model);
            response.message = transaction.Message;
            // state reflects only the creation step. Later failures return early with state still
            // true and the creation message, because the approval already exists at that point.
            response.state = transaction.State == TransactionState.Ok;

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            var AprobacionAnticipoId = (long)transaction.Result;

            transaction = _aprobacionAnticipoBl.ListarUsuariosSiguientesPendientesPorAprobar<AprobacionPresupuestoUsuarioAAprobar>(AprobacionAnticipoId);
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            // The email for the approvers who must act next is built in three steps: collect their
            // addresses, load the email model, then render and send.
            List<AprobacionPresupuestoUsuarioAAprobar> listApu = transaction.Result as List<AprobacionPresupuestoUsuarioAAprobar>;

            List<string> correos = new List<string>();

            // Each approver adds exactly one address: the business email when it is not null,
            // otherwise the personal one, which may itself be null.
            foreach (var itemApu in listApu)
            {
                if (itemApu.CorreoEmpresarial != null)
                    correos.Add(itemApu.CorreoEmpresarial);
                else
                    correos.Add(itemApu.CorreoPersonal);
            }

            transaction = _aprobacionAnticipoBl.Consultar<AprobacionAnticipoEmailViewModel>(AprobacionAnticipoId);
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            AprobacionAnticipoEmailViewModel aets = transaction.Result as AprobacionAnticipoEmailViewModel;
            // Passing the request scheme makes Url.Action produce an absolute URL, so the link in
            // the email works outside the site.
            aets.Link = Url.Action("Listar", "AprobacionAnticipo", new { area = "Produccion" }, Request.Url.Scheme);
            // Renders the content view inside the shared mail layout and returns the result as an
            // HTML string.
            string html = Mail.RenderView("~/Areas/Produccion/Views/AprobacionAnticipo/CrearEmail.cshtml", aets, "~/Views/Shared/_LayoutMail.cshtml");
            // A single message is sent to the whole list of recipients.
            transaction = Mail.Enviar("Solicitud para Aprobación de Anticipo", html, correos);

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            // A failed send and a successful send give the same response, so the client is not
            // told when email fails.
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PRO-ANTICIPO_APROBACION_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        [HasPermission("PRO-ANTICIPO_APROBACION_LISTAR")]
        public ActionResult Listar(RequestDT request, long? estado)
        {
            var transaction = _aprobacionAnticipoBl.Listar<AprobacionAnticipoViewModel>(request, estado);

            // error is always set to the transaction message, even when the call succeeds.
            var response = new ResponseDT
            {
                error = transaction.Message
            };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            // The total and the rows are filled in only when the call succeeds. On error the
            // client gets just the error text.
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PRO-ANTICIPO_APROBACION_RESPONDER")]
        public ActionResult Responder(long id)
        {
            // The id identifies the approver's own pending approval row, not the advance itself.
            var model = new AprobacionAnticipoResponderViewModel { AprobacionPresupuestoGrupoUsuarioId = id };
            return PartialView(model);
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-ANTICIPO_APROBACION_RESPONDER")]
        public ActionResult Responder(AprobacionAnticipoResponderViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            // Result holds the advance approval id, which every branch below unboxes.
            var transaction = _aprobacionAnticipoBl.Responder(model);
            // state is set to true only at the end, so each early return reports failure with the
            // business message.
            response.message = transaction.Message;

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            // There are three outcomes. A rejection notifies the requester. If the overall
            // approval is now complete, the requester gets the approved email. Otherwise the next
            // approvers receive the request email.
            if (model.AprobacionStatusId == (int)BL.Produccion.AprobacionBl.AprobacionStatus.Rechazada)
            {
                var AprobacionAnticipoId = (long)transaction.Result;
                transaction = _aprobacionAnticipoBl.Consultar<AprobacionAnticipoRechazadaEmailViewModel>(AprobacionAnticipoId);

                if (transaction.State == TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);

                AprobacionAnticipoRechazadaEmailViewModel aets = transaction.Result as AprobacionAnticipoRechazadaEmailViewModel;
                aets.Link = Url.Action("Listar", "AprobacionAnticipo", new { area = "Produccion" }, Request.Url.Scheme);

                // Uses the business address unless it is null, in which case the personal one is
                // used.
                string correo = aets.CorreoEmpresarial ?? aets.CorreoPersonal;

                string html = Mail.RenderView("~/Areas/Produccion/Views/AprobacionAnticipo/RechazadaEmail.cshtml", aets, "~/Views/Shared/_LayoutMail.cshtml");
                transaction = Mail.Enviar("Anticipo Rechazado", html, correo);

                if (transaction.State == TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);
            }
            else
            {
                var AprobacionAnticipoId = (long)transaction.Result;
                // Reads the overall approval status after this response. A null result counts as
                // not yet approved.
                transaction = _aprobacionAnticipoBl.ConsultarStatus(AprobacionAnticipoId);
                if (transaction.State == TransactionState.Error)
                    return Json(response, JsonRequestBehavior.AllowGet);
                long? statusAnticipo = (long?)transaction.Result;

                // Example: when the first of two levels approves, the overall status is not yet
                // Aprobada, so control moves to the else branch and emails the second level.
                if (statusAnticipo != null && statusAnticipo == (int)BL.Produccion.AprobacionBl.AprobacionStatus.Aprobada)
                {
                    transaction = _aprobacionAnticipoBl.Consultar<AprobacionAnticipoAprobadaEmailViewModel>(AprobacionAnticipoId);
                    if (transaction.State == TransactionState.Error)
                        return Json(response, JsonRequestBehavior.AllowGet);

                    AprobacionAnticipoAprobadaEmailViewModel aets = transaction.Result as AprobacionAnticipoAprobadaEmailViewModel;
                    aets.Link = Url.Action("Listar", "AprobacionAnticipo", new { area = "Produccion" }, Request.Url.Scheme);

                    string correo = aets.CorreoEmpresarial ?? aets.CorreoPersonal;

                    string html = Mail.RenderView("~/Areas/Produccion/Views/AprobacionAnticipo/AprobadaEmail.cshtml", aets, "~/Views/Shared/_LayoutMail.cshtml");
                    transaction = Mail.Enviar("Anticipo Aprobado", html, correo);

                    if (transaction.State == TransactionState.Error)
                        return Json(response, JsonRequestBehavior.AllowGet);
                }
                else
                {
                    transaction = _aprobacionAnticipoBl.ListarUsuariosSiguientesPendientesPorAprobar<AprobacionAnticipoUsuarioAAprobar>(AprobacionAnticipoId);
                    if (transaction.State == TransactionState.Error)
                        return Json(response, JsonRequestBehavior.AllowGet);

                    var listApu = transaction.Result as List<AprobacionAnticipoUsuarioAAprobar>;
                    // An empty list means nobody is pending, so no email is sent and the response
                    // still succeeds.
                    if (listApu.Count > 0)
                    {
                        List<string> correos = new List<string>();

                        foreach (var itemApu in listApu)
                        {
                            if (itemApu.CorreoEmpresarial != null)
                                correos.Add(itemApu.CorreoEmpresarial);
                            else
                                correos.Add(itemApu.CorreoPersonal);
                        }

                        transaction = _aprobacionAnticipoBl.Consultar<AprobacionAnticipoEmailViewModel>(AprobacionAnticipoId);
                        if (transaction.State == TransactionState.Error)
                            return Json(response, JsonRequestBehavior.AllowGet);
                        AprobacionAnticipoEmailViewModel aets = transaction.Result as AprobacionAnticipoEmailViewModel;
                        aets.Link = Url.Action("Listar", "AprobacionAnticipo", new { area = "Produccion" }, Request.Url.Scheme);
                        string html = Mail.RenderView("~/Areas/Produccion/Views/AprobacionAnticipo/CrearEmail.cshtml", aets, "~/Views/Shared/_LayoutMail.cshtml");
                        transaction = Mail.Enviar("Solicitud para Aprobación de Anticipo", html, correos);

                        if (transaction.State == TransactionState.Error)
                            return Json(response, JsonRequestBehavior.AllowGet);
                    }
                }
            }

            // Reached only when recording the response and the email for the chosen branch all
            // succeed.
            response.state = true;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// GET: returns a partial view for the approval hierarchy of the given advance.
        /// </summary>
        public ActionResult ListarJerarquia(long id)
        {
            var model = new AprobacionAnticipoListarJerarquiaViewModel { AnticipoId = id };
            return PartialView(model);
        }

        [HttpPost]
        public ActionResult ListarJerarquia(long anticipoId, RequestDT request)
        {
            // Results are paged according to the grid request and filtered to the given advance.
            var transaction = _aprobacionAnticipoBl.ListarJerarquia<AprobacionAnticipoJerarquiaViewModel>(anticipoId, request);

            var response = new ResponseDT
            {
                error = transaction.Message
            };

            // Same pattern as Listar: on error only the message is returned. On success the total
            // and the rows are returned as well.
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

    }
}
