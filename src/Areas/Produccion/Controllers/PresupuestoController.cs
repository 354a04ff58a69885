/*
 * Serves the web pages and AJAX endpoints for creating, viewing, editing, blocking and cancelling
 * budgets. Each action passes its input to a business-layer object bound to the current session,
 * then turns the returned transaction into a view, an HTTP 500 result or a JSON envelope. Page
 * actions return a 500 status only when the transaction state is ErrorGeneral. JSON actions
 * instead copy the transaction's Message, Result and whether State is Ok into ResponseP or
 * ResponseDT. The class-level attributes apply to every action; actions without their own
 * HasPermission rely on those alone.
 */
using BL.General;
using BL.Gestion;
using BL.Trafico;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;
using System.Collections.Generic;
using System.Net;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class PresupuestoController : System.Web.Mvc.Controller
    {
        /// <summary>
        /// Created in the constructor from the current session model. ASP.NET MVC builds a new
        /// controller for each request, so every request gets a business object tied to the session
        /// at that moment.
        /// </summary>
        private BL.Produccion.PresupuestoBl _presupuestoBl;
        /// <summary>
        /// Two fixed filter choices: value "1" labelled #OT and value "2" labelled #NUMERO PPTO.
        /// </summary>
        List<SelectListItem> ListaFiltro;
        public PresupuestoController()
        {
            _presupuestoBl = new BL.Produccion.PresupuestoBl(Sesion.GetSesionModel());
            ListaFiltro = new List<SelectListItem> {
                new SelectListItem() {Value="1", Text="#OT"},
                new SelectListItem() {Value="2", Text="#NUMERO PPTO"}
            };
        }

        [HasPermission("PRO-PRESUPUESTO_CREAR")]
        public System.Web.Mvc.ActionResult Crear()
        {
            // Companies are listed with a UsuarioBl built with null, keyed by the signed-in user's
            // id from Sesion rather than by the session-bound budget object.
            var usuarioBl = new UsuarioBl(null);
            var transac = usuarioBl.ListarOpcionesEmpresasPermitidas<SelectListItem>(Sesion.GetId().Value);

            // Only ErrorGeneral stops the page. Any other non-Ok state still renders the view,
            // with whatever Result the call returned as the company list.
            if (transac.State == TransactionState.ErrorGeneral)
                return new System.Web.Mvc.HttpStatusCodeResult(HttpStatusCode.InternalServerError, transac.Message);

            var model = new CrearPresupuestoViewModel
            {
                ListaEmpresas = transac.Result
            };

            return View(model);
        }

        [System.Web.Mvc.HttpPost, System.Web.Mvc.ValidateAntiForgeryToken]
        [HasPermission("PRO-PRESUPUESTO_CREAR")]
        public System.Web.Mvc.ActionResult Crear(CrearPresupuestoViewModel model)
        {
            // If validation fails, state is never assigned, so it keeps ResponseP's initial value
            // and only the message is filled in.
            var result = new ResponseP();
            if (!ModelState.IsValid)
                result.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // The type argument is the Gestion area's tax-by-company view model. Whatever
                // Result the call yields goes back to the client as data.
                var resultado = _presupuestoBl.Crear<SelraVia.Areas.Gestion.Models.ConsultarImpuestoPorEmpresaViewModel>(model);
                result.state = resultado.State == TransactionState.Ok;
                result.message = resultado.Message;
                result.data = resultado.Result;
            }

            // AllowGet only permits JSON serialization on GET. The HttpPost attribute still limits
            // this action to POST requests.
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PRO-PRESUPUESTO_CONSULTAR")]
        public System.Web.Mvc.ActionResult Consultar(long id)
        {
            // Passes false as the second argument, as ConsultarDatos and ConsultaEjecutado do.
            // Editar is the only caller here that passes true.
            var transac = _presupuestoBl.Consultar<ConsultarPresupuestoViewModel>(id, false);

            if (transac.State == TransactionState.ErrorGeneral)
                return new System.Web.Mvc.HttpStatusCodeResult(HttpStatusCode.InternalServerError, transac.Message);

            return View(transac.Result);
        }

        [HasPermission("PRO-PRESUPUESTO_EDITAR")]
        public System.Web.Mvc.ActionResult Editar(long id)
        {
            // The budget must be loaded first, because every lookup below is filtered by the
            // EmpresaId or ClienteId that this call places in the model.
            var transac = _presupuestoBl.Consultar<EditarPresupuestoViewModel>(id, true);

            if (transac.State == TransactionState.ErrorGeneral)
                return new System.Web.Mvc.HttpStatusCodeResult(HttpStatusCode.InternalServerError, transac.Message);

            var model = transac.Result as EditarPresupuestoViewModel;

            var usuarioBl = new UsuarioBl(null);
            // transac is reused for each lookup, so each of these business calls returns a
            // transaction type assignable to the one Consultar returned. Each check reads the
            // state of the call just made.
            transac = usuarioBl.ListarOpcionesEmpresasPermitidas<SelectListItem>(Sesion.GetId().Value);
            if (transac.State == TransactionState.ErrorGeneral)
                return new System.Web.Mvc.HttpStatusCodeResult(HttpStatusCode.InternalServerError, transac.Message);

            model.ListaEmpresas = transac.Result;

            var empresaPresupuestoTipoBl = new EmpresaPresupuestoTipoBl();
            // Budget types, classifications, cost centres and clients are all listed for the
            // budget's own company, not for every company the user may access.
            transac = empresaPresupuestoTipoBl.ListarOpcionesPorEmpresa<SelectListItem>(model.EmpresaId);
            if (transac.State == TransactionState.ErrorGeneral)
                return new System.Web.Mvc.HttpStatusCodeResult(HttpStatusCode.InternalServerError, transac.Message);

            model.ListaTiposPresupuesto = transac.Result;

            var empresaPresupuestoClasificacionBl = new EmpresaPresupuestoClasificacionBl();
            transac = empresaPresupuestoClasificacionBl.ListarOpcionesPorEmpresa<SelectListItem>(model.EmpresaId);
            if (transac.State == TransactionState.ErrorGeneral)
                return new System.Web.Mvc.HttpStatusCodeResult(HttpStatusCode.InternalServerError, transac.Message);

            model.ListaClasificacionPresupuesto = transac.Result;

            var empresaCentroCostoBl = new EmpresaCentroCostoBl(null);
            transac = empresaCentroCostoBl.ListarOpcionesPorEmpresa<SelectListItem>(model.EmpresaId);
            if (transac.State == TransactionState.ErrorGeneral)
                return new System.Web.Mvc.HttpStatusCodeResult(HttpStatusCode.InternalServerError, transac.Message);

            model.ListaCentrosCosto = transac.Result;

            var empresaClienteBl = new EmpresaClientesBl();
            transac = empresaClienteBl.ListarOpcionesPorEmpresa<SelectListItem>(model.EmpresaId);
            if (transac.State == TransactionState.ErrorGeneral)
                return new System.Web.Mvc.HttpStatusCodeResult(HttpStatusCode.InternalServerError, transac.Message);

            model.ListaClientes = transac.Result;

            var ordenTrabajoBl = new OrdenTrabajoBl(null);
            // Work orders and commission types depend on both the client and the company of the
            // loaded budget. If either id is changed while editing, the user needs fresh lists.
            transac = ordenTrabajoBl.ListaOpcionesPorClienteYEmpresa<SelectListItem>(model.ClienteId, model.EmpresaId);
            if (transac.State == TransactionState.ErrorGeneral)
                return new System.Web.Mvc.HttpStatusCodeResult(HttpStatusCode.InternalServerError, transac.Message);

            model.ListaOrdenesTrabajo = transac.Result;

            var empresaClienteNegociacionBl = new EmpresaClienteNegociacionBl(null);
            transac = empresaClienteNegociacionBl.ListarOpcionesTipoComisionPorClienteYEmpresa<SelectListItem>(model.ClienteId, model.EmpresaId);
            if (transac.State == TransactionState.ErrorGeneral)
                return new System.Web.Mvc.HttpStatusCodeResult(HttpStatusCode.InternalServerError, transac.Message);

            model.ListaTiposComision = transac.Result;

            // Returned as a partial view, so the form is loaded into an existing page instead of
            // as a full page.
            return PartialView(model);
        }

        [System.Web.Mvc.HttpPost, System.Web.Mvc.ValidateAntiForgeryToken]
        [HasPermission("PRO-PRESUPUESTO_EDITAR")]
        public System.Web.Mvc.ActionResult Editar(EditarPresupuestoViewModel model)
        {
            var result = new ResponseP();
            if (!ModelState.IsValid)
                result.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // Unlike Crear, no data is returned. The client only receives state and message.
                var resultado = _presupuestoBl.Editar(model);
                result.state = resultado.State == TransactionState.Ok;
                result.message = resultado.Message;
            }

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [System.Web.Mvc.HttpPost]
        [HasPermission("PRO-PRESUPUESTO_CONSULTAR")]
        public System.Web.Mvc.ActionResult ConsultarDatos(long id)
        {
            // Any failure is reported inside the JSON body rather than as an HTTP error status, so
            // callers must check state.
            var transac = _presupuestoBl.Consultar<ConsultarPresupuestoViewModel>(id, false);
            var result = new ResponseP
            {
                data = transac.Result,
                message = transac.Message,
                state = transac.State == TransactionState.Ok
            };

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [System.Web.Mvc.HttpPost]
        public System.Web.Mvc.ActionResult ListarOpcionesPorOrdenTrabajo(long id)
        {
            // No HasPermission attribute, so only the class-level authorization applies to this
            // option lookup.
            var transac = _presupuestoBl.ListarOpcionesPorOrdenTrabajo<SelectListItem>(id);
            var result = new ResponseP()
            {
                message = transac.Message,
                state = transac.State == TransactionState.Ok,
                data = transac.Result
            };
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [System.Web.Mvc.HttpPost]
        [HasPermission("PRO-PRESUPUESTO_CONSULTAR")]
        public System.Web.Mvc.ActionResult ConsultarValorPendienteFacturar(long id)
        {
            // Same envelope as ConsultarDatos: Message, Ok-ness and Result are copied across
            // unchanged.
            var transac = _presupuestoBl.ConsultarValorPendienteFacturar(id);
            var result = new ResponseP()
            {
                message = transac.Message,
                state = transac.State == TransactionState.Ok,
                data = transac.Result
            };
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [System.Web.Mvc.HttpPost]
        [HasPermission("PRO-PRESUPUESTO_CONSULTAR")]
        public System.Web.Mvc.ActionResult ConsultarValorImpuestos(long id)
        {
            var transac = _presupuestoBl.ConsultarValorImpuestos(id);
            var result = new ResponseP()
            {
                message = transac.Message,
                state = transac.State == TransactionState.Ok,
                data = transac.Result
            };
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [System.Web.Mvc.HttpPost]
        [HasPermission("PRO-PRESUPUESTO_CONSULTAR")]
        public System.Web.Mvc.ActionResult ConsultarPresupuestoExterno(long id)
        {
            // Also a read-only lookup under the consult permission, returned in the same ResponseP
            // shape.
            var transac = _presupuestoBl.ConsultarPresupuestoExterno(id);
            var result = new ResponseP()
            {
                message = transac.Message,
                state = transac.State == TransactionState.Ok,
                data = transac.Result
            };
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [System.Web.Mvc.HttpPost]
        public System.Web.Mvc.ActionResult ListarOpcionesPorCliente(long id)
        {
            // Like ListarOpcionesPorOrdenTrabajo, but keyed by a client id. It has no action-level
            // permission either.
            var transac = _presupuestoBl.ListarOpcionesPorCliente<SelectListItem>(id);
            var result = new ResponseP()
            {
                message = transac.Message,
                state = transac.State == TransactionState.Ok,
                data = transac.Result
            };
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [System.Web.Mvc.HttpPost]
        public System.Web.Mvc.ActionResult ListarResumenActividad(long presupuestoId, RequestDT request)
        {
            // The request object is handed unchanged to the business layer, which supplies both
            // the page of rows and RecordsTotal.
            var transac = _presupuestoBl.ListarResumenActividad<ListarResumenActividadViewModel>(presupuestoId, request);
            // error is always set from Message, even when the call succeeds, so clients must not
            // treat a non-empty error alone as a failure.
            var response = new ResponseDT()
            {
                error = transac.Message
            };
            // On ErrorGeneral, recordsTotal and data are left unassigned. Any other state,
            // including a non-Ok one, fills both from the transaction.
            if (transac.State == TransactionState.ErrorGeneral)
                return Json(response, JsonRequestBehavior.AllowGet);


            response.recordsTotal = transac.RecordsTotal;
            response.data = transac.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [System.Web.Mvc.HttpPost]
        public System.Web.Mvc.ActionResult ListarResumenImpuestos(long presupuestoId, RequestDT request)
        {
            // Same flow as ListarResumenActividad, but for the tax summary rows of the given
            // budget.
            var transac = _presupuestoBl.ListarResumenImpuestos<ListarResumenImpuestosViewModel>(presupuestoId, request);
            var response = new ResponseDT()
            {
                error = transac.Message
            };
            if (transac.State == TransactionState.ErrorGeneral)
                return Json(response, JsonRequestBehavior.AllowGet);


            response.recordsTotal = transac.RecordsTotal;
            response.data = transac.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [System.Web.Mvc.HttpPost]
        [HasPermission("PRO-PRESUPUESTO_EDITAR")]
        public System.Web.Mvc.ActionResult EditarFactoring(long Id, decimal Valor)
        {
            // Id and Valor bind by name. MVC model binding ignores case, so form fields named id
            // and valor also match.
            var transac = _presupuestoBl.EditarFactoring(Id, Valor);
            var result = new ResponseP()
            {
                
                message = transac.Message,
                state = transac.State == TransactionState.Ok
            };
            return Json(result, JsonRequestBehavior.AllowGet);
        }


        [System.Web.Mvc.HttpPost]
        public System.Web.Mvc.ActionResult ListarPorEmpresaClienteOrdenTrabajo(long empresaId, long clienteId, long ordenTrabajoId, RequestDT request)
        {
            // This action sets no error field. It reports success through state and message, along
            // with rows and a total, even when the call fails.
            var transac = _presupuestoBl.ListarPorEmpresaClienteOrdenTrabajo<PresupuestoViewModel>(empresaId, clienteId, ordenTrabajoId, request);
            var response = new ResponseDT()
            {
                data = transac.Result,
                recordsTotal = transac.RecordsTotal,
                message = transac.Message,
                state = transac.State == TransactionState.Ok
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }


        [System.Web.Mvc.HttpPost, System.Web.Mvc.ValidateAntiForgeryToken]
        [HasPermission("PRO-PRESUPUESTO_EDITAR")]
        public System.Web.Mvc.ActionResult Bloqueo(long presupuestoId, long? estado)
        {
            // estado is nullable and is passed to Bloquear as-is. The action also requires a valid
            // anti-forgery token along with the edit permission.
            var transac = _presupuestoBl.Bloquear(presupuestoId, estado);
            var response = new ResponseDT()
            {
                data = transac.Result,
                recordsTotal = transac.RecordsTotal,
                message = transac.Message,
                state = transac.State == TransactionState.Ok
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PRO-PRESUPUESTO_CONSULTAR")]
        public System.Web.Mvc.ActionResult ConsultaEjecutado(long id)
        {
            // Loads the same data as Consultar, with the same false argument, but renders the
            // ConsultaEjecutado view instead.
            var transac = _presupuestoBl.Consultar<ConsultarPresupuestoViewModel>(id, false);

            if (transac.State == TransactionState.ErrorGeneral)
                return new System.Web.Mvc.HttpStatusCodeResult(HttpStatusCode.InternalServerError, transac.Message);

            return View(transac.Result);
        }

        [System.Web.Mvc.HttpPost, System.Web.Mvc.ValidateAntiForgeryToken]
        [HasPermission("PRO-PRESUPUESTO_EDITAR")]
        public System.Web.Mvc.ActionResult Cancelacion(long presupuestoId, long presupuestoVersionId, long? estado)
        {
            // Cancellation needs both the budget id and a specific version id. The nullable estado
            // is forwarded unchanged, and the response uses the same ResponseDT shape as Bloqueo.
            var transac = _presupuestoBl.cancelarPPTO(presupuestoId, presupuestoVersionId, estado);
            var response = new ResponseDT()
            {
                data = transac.Result,
                recordsTotal = transac.RecordsTotal,
                message = transac.Message,
                state = transac.State == TransactionState.Ok
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

    }
}
