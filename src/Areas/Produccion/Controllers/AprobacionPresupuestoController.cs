/*
 * Handles the budget approval workflow over AJAX. The GET actions return partial views or a page
 * seeded with an id. The POST actions call one AprobacionPresupuestoBl, built per controller from
 * the session model, and answer with JSON. Creating an approval request and responding to one both
 * end by emailing the people concerned: after a create, the next pending approvers; after a
 * rejection, the address on the rejected-mail model; when the stored status is Approved, the
 * approved-mail address; otherwise the next pending approvers. Mail starts only after the business
 * call has not errored, and a failure while mailing returns the JSON already built rather than
 * raising.
 */
#region Using

using BL.Gestion;
using BL.Produccion;
using DataAnnotationsExtensions;
using SelraVia.Areas.Produccion.Models;
using SelraVia.Areas.Trafico;
using SelraVia.Areas.Trafico.Models;
using SelraVia.Helpers;
using PPE.Utils;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

#endregion

namespace SelraVia.Areas.Produccion.Controllers
{
    #region Clase

    /// <summary>
    /// Both attributes apply to every action in the class, including the ListarJerarquia pair,
    /// which has no permission attribute of its own.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class AprobacionPresupuestoController : Controller
    {
        #region Atributos

        /// <summary>
        /// Created once in the constructor and shared by every action, so all approval reads and
        /// writes go through this one instance.
        /// </summary>
        private AprobacionPresupuestoBl _aprobacionPresupuestoBl;

        #endregion

        #region Constructor

        public AprobacionPresupuestoController()
        {
            // The session model is captured when the controller is constructed, and the BL keeps
            // that snapshot for every call in the request.
            _aprobacionPresupuestoBl = new AprobacionPresupuestoBl(Sesion.GetSesionModel());
        }

        #endregion

        #region Métodos

        [HasPermission("PRO-PRESUPUESTO_APROBACION_CREAR")]
        public ActionResult Crear(long id)
        {
            // Only the budget id is seeded into the form model.
            var model = new AprobacionPresupuestoCrearViewModel
            {
                PresupuestoId = id
            };

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-PRESUPUESTO_APROBACION_CREAR")]
        public ActionResult Crear(AprobacionPresupuestoCrearViewModel model)
        {
            ResponseP response = new ResponseP();

            // A validation failure never reaches the BL and leaves state as constructed by
            // ResponseP.
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                Transaction transaction = _aprobacionPresupuestoBl.Crear(model);

                response.message = transaction.Message;
                // State is true only for Satisfactory, yet the mail step below runs for any
                // non-Error state. A non-error, non-satisfactory result therefore still notifies
                // approvers while reporting state false.
                response.state = transaction.State == TransactionState.Satisfactory;

                if (transaction.State != TransactionState.Error)
                {
                    // Result is unboxed as a long, which throws if it holds another type, and this
                    // id keys every lookup below.
                    long id = (long)transaction.Result;

                    // -- Comienza envío de notificación por correo a los aprobadores -- //

                    transaction = _aprobacionPresupuestoBl.ListarUsuariosSiguientesPendientesPorAprobar<AprobacionPresupuestoUsuarioAAprobar>(id);

                    // From here on each failure returns the create response unchanged, so the
                    // client sees the creation outcome even when notification stops partway.
                    if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

                    var listaUsuarios = transaction.Result as List<AprobacionPresupuestoUsuarioAAprobar>;
                    var listaCorreos = new List<string>();

                    foreach (var usuario in listaUsuarios)
                    {
                        // The corporate address wins, otherwise the personal one is added even if
                        // null, so each user contributes exactly one entry.
                        if (usuario.CorreoEmpresarial != null) listaCorreos.Add(usuario.CorreoEmpresarial);
                        else listaCorreos.Add(usuario.CorreoPersonal);
                    }

                    transaction = _aprobacionPresupuestoBl.Consultar<AprobacionPresupuestoEmailViewModel>(id);

                    if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

                    var modelEmail = transaction.Result as AprobacionPresupuestoEmailViewModel;

                    // Passing the request scheme makes Url.Action build an absolute URL, which a
                    // link inside an email needs because it is opened outside the site.
                    modelEmail.Link = Url.Action("Listar", "AprobacionPresupuesto", new { area = "Produccion" }, Request.Url.Scheme);

                    // The template is rendered inside the mail layout into the body string passed
                    // to Enviar.
                    var msgMail = Helpers.Mail.RenderView("~/Areas/Produccion/Views/AprobacionPresupuesto/CrearEmail.cshtml", modelEmail, "~/Views/Shared/_LayoutMail.cshtml");

                    transaction = Helpers.Mail.Enviar("Solicitud para Aprobación de Presupuesto", msgMail, listaCorreos);

                    if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

                    // -- Termina envío de notificación por correo a los aprobadores -- //
                }
            }

            // Reached on validation failure, on a create Error, or after every mail step succeeds.
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PRO-PRESUPUESTO_APROBACION_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_APROBACION_LISTAR")]
        public ActionResult Listar(RequestDT request, long? estado)
        {
            // estado is nullable, so a list request without it passes null to the BL.
            var transaction = _aprobacionPresupuestoBl.Listar<AprobacionPresupuestoViewModel>(request, estado);

            // error is filled from the message before the state check, so it is present in both
            // the error reply and the success reply.
            var response = new ResponseDT
            {
                error = transaction.Message
            };

            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PRO-PRESUPUESTO_APROBACION_RESPONDER")]
        public ActionResult Responder(long id)
        {
            // The id seeds AprobacionPresupuestoGrupoUsuarioId rather than a budget id.
            var model = new AprobacionPresupuestoResponderViewModel
            {
                AprobacionPresupuestoGrupoUsuarioId = id
            };

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-PRESUPUESTO_APROBACION_RESPONDER")]
        public ActionResult Responder(AprobacionPresupuestoResponderViewModel model)
        {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                // -- Comienza registro de aprobación o rechazo -- //

                Transaction transaction = _aprobacionPresupuestoBl.Responder(model);

                // Unlike Crear, state is not copied from the transaction here; it becomes true
                // only at the end of the notification block.
                response.message = transaction.Message;

                if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

                #region -- Comienza notificación por correo de estado -- //

                // -- Si el estado respondido fue rechazado -- // 
                if (model.AprobacionStatusId == (int)AprobacionBl.AprobacionStatus.Rejected)
                {
                    // The id returned by Responder keys each lookup in both branches.
                    long id = (long)transaction.Result;

                    transaction = _aprobacionPresupuestoBl.Consultar<AprobacionPresupuestoRechazadaEmailViewModel>(id);

                    if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

                    var modelEmail = transaction.Result as AprobacionPresupuestoRechazadaEmailViewModel;

                    modelEmail.Link = Url.Action("Consultar", "Presupuesto", new { area = "Produccion", id = modelEmail.PresupuestoId }, Request.Url.Scheme);

                    // A single recipient: the corporate address, else the personal one.
                    string correo = modelEmail.CorreoEmpresarial ?? modelEmail.CorreoPersonal;

                    var msgMail = Helpers.Mail.RenderView("~/Areas/Produccion/Views/AprobacionPresupuesto/RechazadaEmail.cshtml", modelEmail, "~/Views/Shared/_LayoutMail.cshtml");

                    transaction = Helpers.Mail.Enviar("Presupuesto Rechazado", msgMail, correo);

                    if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

                }
                else
                {
                    long id = (long)transaction.Result;

                    // The stored status is read back after the response is recorded, and it
                    // decides between the approved mail and notifying the next approvers.
                    transaction = _aprobacionPresupuestoBl.ConsultarStatus(id);

                    if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

                    var statusId = (long?)transaction.Result;

                    // -- Si el presupuesto ha sido aprobado -- //
                    if (statusId.HasValue && statusId.Value == (int)AprobacionBl.AprobacionStatus.Approved) // Si fue aprobada
                    {
                        transaction = _aprobacionPresupuestoBl.Consultar<AprobacionPresupuestoAprobadaEmailViewModel>(id);

                        if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

                        var modelEmail = transaction.Result as AprobacionPresupuestoAprobadaEmailViewModel;

                        modelEmail.Link = Url.Action("Consultar", "Presupuesto", new { area = "Produccion", id = modelEmail.PresupuestoId }, Request.Url.Scheme);

                        string correo = modelEmail.CorreoEmpresarial ?? modelEmail.CorreoPersonal;

                        var msgMail = Helpers.Mail.RenderView("~/Areas/Produccion/Views/AprobacionPresupuesto/AprobadaEmail.cshtml", modelEmail, "~/Views/Shared/_LayoutMail.cshtml");

                        transaction = Helpers.Mail.Enviar("Presupuesto Aprobado", msgMail, correo);

                        if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

                    }
                    else // Si requiere aprobación de otros usuarios que faltan
                    {
                        transaction = _aprobacionPresupuestoBl.ListarUsuariosSiguientesPendientesPorAprobar<AprobacionPresupuestoUsuarioAAprobar>(id);

                        if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

                        var listaUsuarios = transaction.Result as List<AprobacionPresupuestoUsuarioAAprobar>;

                        // An empty list means no one is left to notify, so no mail goes out and
                        // state still ends true.
                        if (listaUsuarios.Count > 0)
                        {
                            //Si hay usuarios pendientes
                            var listaCorreos = new List<string>();

                            foreach (var usuario in listaUsuarios)
                            {
                                if (usuario.CorreoEmpresarial != null) listaCorreos.Add(usuario.CorreoEmpresarial);
                                else listaCorreos.Add(usuario.CorreoPersonal);
                            }

                            transaction = _aprobacionPresupuestoBl.Consultar<AprobacionPresupuestoEmailViewModel>(id);

                            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

                            var modelEmail = transaction.Result as AprobacionPresupuestoEmailViewModel;

                            modelEmail.Link = Url.Action("Listar", "AprobacionPresupuesto", new { area = "Produccion" }, Request.Url.Scheme);

                            var msgMail = Helpers.Mail.RenderView("~/Areas/Produccion/Views/AprobacionPresupuesto/CrearEmail.cshtml", modelEmail, "~/Views/Shared/_LayoutMail.cshtml");

                            transaction = Helpers.Mail.Enviar("Solicitud para Aprobación de Presupuesto", msgMail, listaCorreos);

                            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
                        }
                    }
                }
                //Fin notificacion
                #endregion

                response.state = true;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        public ActionResult ListarJerarquia(long id)
        {
            var model = new AprobacionPresupuestoListarJerarquiaViewModel
            {
                PresupuestoId = id
            };

            return PartialView(model);
        }

        [HttpPost]
        public ActionResult ListarJerarquia(long presupuestoId, RequestDT request)
        {
            // The budget id and the paging request both go to the BL, and the reply has the same
            // shape as the Listar POST.
            var transaction = _aprobacionPresupuestoBl.ListarJerarquia<AprobacionPresupuestoJerarquiaViewModel>(presupuestoId, request);

            var response = new ResponseDT
            {
                error = transaction.Message
            };

            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        #endregion
    }

    #endregion
}
