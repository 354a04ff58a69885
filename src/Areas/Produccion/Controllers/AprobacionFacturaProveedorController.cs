/*
 * Serves the approval workflow for supplier invoices: it shows the request and response forms as
 * partial views, records a new approval request or an approver's answer through the business-layer
 * object, and then emails whoever comes next or the person to be told of the outcome. Every
 * business call returns a transaction object whose State is checked before its Result is cast, and
 * the first error ends the action with a JSON response. Two POST actions feed paged lists, one of
 * approvals and one of the approval hierarchy of one invoice, returning the total count, the data
 * and the message.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using BL.Produccion;
using SelraVia.Areas.Produccion.Models;
using PPE.Utils;
using SelraVia.Helpers;

namespace SelraVia.Areas.Produccion.Controllers
{
    [Authorize]
	[AuthorizeP]
	public class AprobacionFacturaProveedorController : Controller
	{
        /// <summary>
        /// Created once per controller instance with the session model, so every business call in
        /// this controller uses the session data captured when the controller was constructed.
        /// </summary>
        private AprobacionFacturaProveedorBl _aprobacionFacturaProveedorBl;

        public AprobacionFacturaProveedorController()
        {
            _aprobacionFacturaProveedorBl = new AprobacionFacturaProveedorBl(Sesion.GetSesionModel());
        }

        /// <summary>
        /// Only prepares the form: the route id becomes PresupuestoId and the invoice id is carried
        /// alongside it, both placed on the model the partial view receives.
        /// </summary>
        [HasPermission("PRO-FACTURA_PROVEEDOR_APROBACION_CREAR")]
		public ActionResult Crear(long id, long facturaProveedorId)
		{
			var model = new AprobacionFacturaProveedorCrearViewModel
            {
				PresupuestoId = id,
				FacturaProveedorId = facturaProveedorId
			};
			return PartialView(model);
		}

		[HttpPost]
		[ValidateAntiForgeryToken]
		[HasPermission("PRO-FACTURA_PROVEEDOR_APROBACION_CREAR")]
		public ActionResult Crear(AprobacionFacturaProveedorCrearViewModel model)
		{
			// The flow runs in a fixed order: save the request, find the next approvers for the
			// new id, load the email data, then render and send. state is set from the save alone,
			// so if a later step errors, the JSON still carries the save's message and state.
			var response = new ResponseP();

			if (!ModelState.IsValid)
			{
				response.message = "Debes diligenciar el formulario correctamente.";
			}
			else
			{
				var tr = _aprobacionFacturaProveedorBl.Crear(model);
				response.message = tr.Message;
				response.state = tr.State == TransactionState.Ok;

				// Returning here skips the cast below, which needs Result to hold the new approval
				// id as a boxed long.
				if (tr.State == TransactionState.Error)
					return Json(response, JsonRequestBehavior.AllowGet);

                var aprobacionPresupuestoId = (long)tr.Result;
				tr = _aprobacionFacturaProveedorBl.ListarUsuariosSiguientesPendientesPorAprobar<AprobacionPresupuestoUsuarioAAprobar>(aprobacionPresupuestoId);

				if (tr.State == TransactionState.Error)
					return Json(response, JsonRequestBehavior.AllowGet);

				var listaUsuarios = tr.Result as List<AprobacionPresupuestoUsuarioAAprobar>;
				var listaCorreos = new List<string>();
				// Each pending approver contributes exactly one address, the business one when it
				// is not null and otherwise the personal one, so the list has as many entries as
				// there are approvers.
				foreach (var aprobacionPresupuestoUsuarioAAprobar in listaUsuarios)
				{
					if (aprobacionPresupuestoUsuarioAAprobar.CorreoEmpresarial != null)
						listaCorreos.Add(aprobacionPresupuestoUsuarioAAprobar.CorreoEmpresarial);
					else
						listaCorreos.Add(aprobacionPresupuestoUsuarioAAprobar.CorreoPersonal);
				}

				// The email content is loaded by the same id that Crear returned, after the
				// recipients are known.
				tr = _aprobacionFacturaProveedorBl.Consultar<AprobacionFacturaProveedorEmailViewModel>(aprobacionPresupuestoId);
				if (tr.State == TransactionState.Error)
					return Json(response, JsonRequestBehavior.AllowGet);

				var result = tr.Result as AprobacionFacturaProveedorEmailViewModel;

				// The email view is rendered with the shared mail layout and sent as one message
				// to the whole recipient list.
				var body = Mail.RenderView("~/Areas/Produccion/Views/AprobacionFacturaProveedor/CrearEmail.cshtml", result, "~/Views/Shared/_LayoutMail.cshtml");
				tr = Mail.Enviar("Solicitud para Aprobación de factura de proveedor", body, listaCorreos);

				if (tr.State == TransactionState.Error)
					return Json(response, JsonRequestBehavior.AllowGet);
			}
			return Json(response, JsonRequestBehavior.AllowGet);
		}

		[HasPermission("PRO-FACTURA_PROVEEDOR_APROBACION_LISTAR")]
		public ActionResult Listar()
		{
			return View();
		}

		[HttpPost]
		[HasPermission("PRO-FACTURA_PROVEEDOR_APROBACION_LISTAR")]
		public ActionResult Listar(RequestDT request, long? estado)
		{
			// estado is optional and is passed through unchanged, so a null reaches the business
			// layer as null.
			var tr = _aprobacionFacturaProveedorBl.Listar<AprobacionFacturaProveedorViewModel>(request, estado);
			// error is filled from the message before the state check, so a successful response
			// also carries whatever message the business layer returned.
			var response = new ResponseDT { error = tr.Message };
			if (tr.State == TransactionState.Error)
				return Json(response, JsonRequestBehavior.AllowGet);

			response.recordsTotal = tr.RecordsTotal;
			response.data = tr.Result;
			return Json(response, JsonRequestBehavior.AllowGet);
		}

		[HasPermission("PRO-FACTURA_PROVEEDOR_APROBACION_RESPONDER")]
		public ActionResult Responder(long id)
		{
			// The route id identifies the group-user approval row that this answer belongs to.
			var model = new AprobacionFacturaProveedorResponderViewModel
			{
				AprobacionPresupuestoGrupoUsuarioId = id
			};
			return PartialView(model);
		}

		[HttpPost]
		[ValidateAntiForgeryToken]
		[HasPermission("PRO-FACTURA_PROVEEDOR_APROBACION_RESPONDER")]
        public ActionResult Responder(AprobacionFacturaProveedorResponderViewModel model)
		{

			// state becomes true only at the very end, after every notification step has
			// succeeded; each early return leaves it at ResponseP's initial value, while message
			// already holds the business layer's answer.
			var response = new ResponseP();

			if (!ModelState.IsValid)
			{
				response.message = "Debes diligenciar el formulario correctamente.";
			}
			else
			{
				// Result holds the invoice approval id, which both branches below unbox as a long
				// before the next lookup.
				var tr = _aprobacionFacturaProveedorBl.Responder(model);
                response.message = tr.Message;

				if (tr.State == TransactionState.Error)
					return Json(response, JsonRequestBehavior.AllowGet);

				// A rejection notifies a single recipient right away; any other answer must first
				// check whether the whole approval is now complete.
				if (model.AprobacionStatusId == (int)AprobacionBl.AprobacionStatus.Rechazado)
				{
					var aprobacionFacturaId = (long)tr.Result;
					tr = _aprobacionFacturaProveedorBl.Consultar<AprobacionFacturaProveedorRechazadaEmailViewModel>(aprobacionFacturaId);
					if (tr.State == TransactionState.Error)
						return Json(response, JsonRequestBehavior.AllowGet);

					var result = tr.Result as AprobacionFacturaProveedorRechazadaEmailViewModel;

					// Uses the same address preference as the approver list: the business address
					// if not null, otherwise the personal one.
					var usuarioCorreo = result.CorreoEmpresarial != null ? result.CorreoEmpresarial : result.CorreoPersonal;
					var body = Mail.RenderView("~/Areas/Produccion/Views/AprobacionFacturaProveedor/RechazadaEmail.cshtml", result, "~/Views/Shared/_LayoutMail.cshtml");
					tr = Mail.Enviar("Factura Proveedor Rechazada", body, usuarioCorreo);

					if (tr.State == TransactionState.Error)
						return Json(response, JsonRequestBehavior.AllowGet);
				}
				else
				{
					var aprobacionFacturaId = (long)tr.Result;
					// ConsultarStatus yields a nullable status, so a null result and any value
					// other than Aprobado both take the pending-approvers path.
					tr = _aprobacionFacturaProveedorBl.ConsultarStatus(aprobacionFacturaId);

					if (tr.State == TransactionState.Error)
						return Json(response, JsonRequestBehavior.AllowGet);

                    long? aprobacionStatusId = (long?)tr.Result;
					// For example, if this answer completes the approval and the status now equals
					// Aprobado, the approved email goes to one address; otherwise the next
					// approvers are looked up.
					if (aprobacionStatusId.HasValue &&  aprobacionStatusId.Value == (int)AprobacionBl.AprobacionStatus.Aprobado)
					{
						tr = _aprobacionFacturaProveedorBl.Consultar<AprobacionFacturaProveedorAprobadaEmailViewModel>(aprobacionFacturaId);
						if (tr.State == TransactionState.Error)
							return Json(response, JsonRequestBehavior.AllowGet);

						var result = tr.Result as AprobacionFacturaProveedorAprobadaEmailViewModel;

						var usuarioCorreo = result.CorreoEmpresarial != null ? result.CorreoEmpresarial : result.CorreoPersonal;
						var body = Mail.RenderView("~/Areas/Produccion/Views/AprobacionFacturaProveedor/AprobadaEmail.cshtml", result, "~/Views/Shared/_LayoutMail.cshtml");
						tr = Mail.Enviar("Factura Proveedor Aprobada", body, usuarioCorreo);

						if (tr.State == TransactionState.Error)
							return Json(response, JsonRequestBehavior.AllowGet);
					}
					else
					{
						tr = _aprobacionFacturaProveedorBl.ListarUsuariosSiguientesPendientesPorAprobar<AprobacionFacturaProveedorUsuarioAAprobar>(aprobacionFacturaId);
						if (tr.State == TransactionState.Error)
							return Json(response, JsonRequestBehavior.AllowGet);

						var listaUsuarios = tr.Result as List<AprobacionFacturaProveedorUsuarioAAprobar>;
						// When nobody is left pending but the status is not Aprobado, no email is
						// sent and the action still reports success.
						if (listaUsuarios.Count > 0)
						{
							var listaCorreos = new List<string>();
							foreach (var aprobacionFacturaProveedorUsuarioAAprobar in listaUsuarios)
							{
								if (aprobacionFacturaProveedorUsuarioAAprobar.CorreoEmpresarial != null)
									listaCorreos.Add(aprobacionFacturaProveedorUsuarioAAprobar.CorreoEmpresarial);
								else
									listaCorreos.Add(aprobacionFacturaProveedorUsuarioAAprobar.CorreoPersonal);
							}

							tr = _aprobacionFacturaProveedorBl.Consultar<AprobacionFacturaProveedorEmailViewModel>(aprobacionFacturaId);
							if (tr.State == TransactionState.Error)
								return Json(response, JsonRequestBehavior.AllowGet);

							var result = tr.Result as AprobacionFacturaProveedorEmailViewModel;

							var body = Mail.RenderView("~/Areas/Produccion/Views/AprobacionFacturaProveedor/CrearEmail.cshtml", result, "~/Views/Shared/_LayoutMail.cshtml");
							tr = Mail.Enviar("Solicitud para Aprobación de Factura de Proveedor", body, listaCorreos);

							if (tr.State == TransactionState.Error)
								return Json(response, JsonRequestBehavior.AllowGet);
						}
					}						
				}
				response.state = true;
			}
			return Json(response, JsonRequestBehavior.AllowGet);
		}

		/// <summary>
		/// This action has no HasPermission attribute, so only the class-level attributes apply to
		/// both ListarJerarquia actions.
		/// </summary>
		public ActionResult ListarJerarquia(long id)
		{
			var model = new AprobacionFacturaProveedorListarJerarquiaViewModel
			{
				FacturaId = id
			};
			return PartialView(model);
		}

		[HttpPost]
		public ActionResult ListarJerarquia(long facturaId, RequestDT request)
		{
			// facturaId selects the invoice whose hierarchy is listed, and request carries the
			// paging and search input.
			var tr = _aprobacionFacturaProveedorBl.ListarJerarquia<AprobacionFacturaProveedorJerarquiaViewModel>(facturaId, request);
			var response = new ResponseDT { error = tr.Message };
			if (tr.State == TransactionState.Error)
				return Json(response, JsonRequestBehavior.AllowGet);

			response.recordsTotal = tr.RecordsTotal;
			response.data = tr.Result;
			return Json(response, JsonRequestBehavior.AllowGet);
		}
	}
}
