/*
 * Serves the pages and JSON calls that create, edit, list and look up a company's business plans.
 * Each action asks a business-layer object for a Transaction and builds the response from its
 * State: Error usually ends in HTTP 500 or a JSON error, and only Commited counts as success. The
 * plan business object is built once in the constructor from the session model, while the
 * business-unit and employee objects are created inside the actions that need them. Posted forms
 * arrive as a detail, monthly rows and resources, which are joined into one
 * CrearPlanNegocioViewModel before being handed on.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;
using BL.Gestion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Areas.Gestion.Models.PlanNegocio;

namespace SelraVia.Areas.Gestion.Controllers {
    [AuthorizeP]
    [Authorize]
    public class PlanNegocioController : Controller {
        /// <summary>
        /// Built from the current session model when the controller is constructed, and every plan
        /// action of this instance goes through it.
        /// </summary>
        private BL.Gestion.PlanNegocioBl _planNegocioBl;
        public PlanNegocioController() {
            _planNegocioBl = new BL.Gestion.PlanNegocioBl(Sesion.GetSesionModel());
        }

        [HttpGet]
        public ActionResult GenerarPlan(long empresaId) {
            var model = new PlanNegocioViewModel();
            ViewBag.EmpresaId = empresaId;
            var ubl = new UnidadDeNegocioBl();
            // The company's business units come back as dropdown options; a failure stops the page
            // and returns HTTP 500 with the layer's message.
            Transaction ubl_transaction = ubl.ListarOpcionesPorEmpresa<SelectListItem>(empresaId);
            if (ubl_transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, ubl_transaction.Message);

            model.UnidadesNegocio = ubl_transaction.Result;
            // Starts empty so the view gets a list rather than null.
            model.ListadoDocumetosRecursos = new List<SelectListItem>();
            model.ListadoMeses = GestionCustom.ListaMeses;

            return View(model);
        }

        [HttpPost]
        public ActionResult Crear(DetallePlanNegocioViewModel DetallePlan, List<PlanNegocioMensualViewModel> planMensual, List<RecursosViewModel> planRecursos) {
            ResponseP r = new ResponseP();
            // On invalid input the business layer is not called and only a fixed message is set;
            // state is not assigned here.
            if (!ModelState.IsValid) {
                r.message = "Debes diligenciar los campos correctamente.";
            } else {
                Transaction transaction = new Transaction();
                var plan = new CrearPlanNegocioViewModel(DetallePlan, planMensual, planRecursos);
                transaction = _planNegocioBl.Crear(plan);
                // Success means exactly Commited; any other state reports false along with
                // whatever message the layer gave.
                r.state = transaction.State == TransactionState.Commited;
                r.message = transaction.Message;
            }
            // DenyGet makes MVC refuse to return this JSON to a GET request.
            return Json(r, JsonRequestBehavior.DenyGet);
        }

        [HttpGet]
        public ActionResult Editar(long id) {
            var model = new PlanNegocioViewModel();
            var ubl = new UnidadDeNegocioBl();

            Transaction transaction = _planNegocioBl.Consultar<PlanNegocioViewModel>(id);
            // Unlike the later steps, a failed lookup here renders the view with an empty model
            // instead of a 500.
            if (transaction.State == TransactionState.Error) return View(model);
            model = transaction.Result;


            transaction = _planNegocioBl.ListarRecursos<SelectListItem>(id);
            // The list is replaced only on Commited; the employee options loaded further down
            // overwrite it again, so the view receives the employee list.
            if (transaction.State == TransactionState.Commited) model.ListadoDocumetosRecursos = transaction.Result;


            ViewBag.EmpresaId = model.EmpresaId;
            Transaction ubl_transaction = ubl.ListarOpcionesPorEmpresa<SelectListItem>(model.EmpresaId);
            if (ubl_transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, ubl_transaction.Message);

            model.UnidadesNegocio = ubl_transaction.Result;

            var empleadoBl = new EmpleadoBl();

            // Employees are filtered by the plan's own company and business unit, both read from
            // the loaded model.
            ubl_transaction = empleadoBl.ListarOpciones<SelectListItem>(model.EmpresaId, model.UnidadNegocioId);
            if (ubl_transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, ubl_transaction.Message);

            model.ListadoDocumetosRecursos = ubl_transaction.Result;


            // The monthly rows are required; a failure here returns 500 even though the rest of
            // the model is already filled.
            transaction = _planNegocioBl.ListarDetalleMensual<PlanNegocioMensualViewModel>(id);
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);
            model.PlanesMensuales = transaction.Result;

            ViewBag.PlanNegocioId = id;
            return View(model);
        }

        [HttpPost]
        public ActionResult Editar(DetallePlanNegocioViewModel DetallePlan, List<PlanNegocioMensualViewModel> planMensual, List<RecursosViewModel> planRecursos) {
            ResponseP r = new ResponseP();
            if (!ModelState.IsValid) {
                // Joins every model-state error after a prefix, e.g. errors "A" and "B" give
                // "Verificar el formulario. A. B".
                r.message = "Verificar el formulario. " + string.Join(". ", ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage));
            } else {
                Transaction transaction = new Transaction();
                var plan = new CrearPlanNegocioViewModel(DetallePlan, planMensual, planRecursos);
                transaction = _planNegocioBl.Editar(plan);
                r.state = transaction.State == TransactionState.Commited;
                r.message = transaction.Message;
            }
            return Json(r, JsonRequestBehavior.DenyGet);
        }

        [HttpGet]
        [ChildActionOnly]
        public ActionResult MostrarPlanMensual(string mes, int id) {
            // Child action, reachable only while rendering another view; it builds a monthly model
            // from the month name and id without any lookup.
            var model = new PlanNegocioMensualViewModel(mes, id);
            return PartialView(model);
        }

        [HttpGet]
        [ChildActionOnly]
        public ActionResult CargarPlanMensual(PlanNegocioMensualViewModel model) {
            // Renders a monthly model the calling view already filled, with no business-layer
            // call.
            return PartialView(model);
        }

        [HttpGet]
        public ActionResult Listar(long empresaId) {
            var model = new ListarPlanNegocioViewModel();
            model.EmpresaId = empresaId;
            var ubl = new UnidadDeNegocioBl();
            //lista las unidades de negocio de la empresa 
            Transaction transaction = ubl.ListarOpcionesPorEmpresa<SelectListItem>(empresaId);
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);

            model.UnidadesNegocio = transaction.Result;

            return View(model);
        }

        [HttpPost]
        [HasPermission("GES-EMPLEADO_LISTAR")]
        public ActionResult Listar(long empresaId, RequestDT request) {
            // The request object goes straight to the business layer, which returns the rows
            // together with a RecordsTotal count.
            var t = _planNegocioBl.Listar<PlanNegocioMensualViewModel>(empresaId, request);
            // The error field is set before the state check, so successful responses also carry
            // the layer's message.
            var response = new ResponseDT {
                error = t.Message
            };
            // On error the response has only the message, with no rows or total.
            if (t.State == TransactionState.Error) return Json(response, JsonRequestBehavior.DenyGet);
            response.recordsTotal = t.RecordsTotal;
            response.data = t.Result;
            return Json(response, JsonRequestBehavior.DenyGet);
        }

        [HttpPost]
        public ActionResult ListarOpcionesEmpleados(long empresaId, long unidadId) {
            var empleadoBl = new EmpleadoBl();

            var transaction = empleadoBl.ListarOpciones<SelectListItem>(empresaId, unidadId);
            // State starts false and becomes true only once the transaction is known not to be an
            // Error.
            var response = new ResponseDT {
                error = transaction.Message,
                state = false
            };

            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.DenyGet);
            response.data = transaction.Result;
            response.state = true;
            return Json(response, JsonRequestBehavior.DenyGet);
        }

        [HttpPost]
        public ActionResult ListarOpcionesAnios(long empresaId, long unidadId) {
            // Lists the years available as plan options for the given company and business unit.
            var transaction = _planNegocioBl.ListarOpcionesAnios<SelectListItem>(empresaId, unidadId);
            var response = new ResponseDT {
                error = transaction.Message,
                state = false
            };

            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.DenyGet);
            response.data = transaction.Result;
            response.state = true;
            return Json(response, JsonRequestBehavior.DenyGet);
        }

        [HttpPost]
        public ActionResult ListarRecursosPlanNegocio(long id) {
            // Same resource lookup as in the edit page, but projected to RecursosViewModel rows
            // instead of dropdown options.
            var transaction = _planNegocioBl.ListarRecursos<RecursosViewModel>(id);
            var response = new ResponseDT {
                error = transaction.Message,
                state = false
            };
            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.DenyGet);
            response.data = transaction.Result;
            response.state = true;
            return Json(response, JsonRequestBehavior.DenyGet);
        }

        [HttpPost]
        public ActionResult ConsultarPlanNegocio(long empresaId, long unidadId, string anio) {
            var r = new ResponseP();
            // Looks up a plan by company, business unit and year, with the year passed as text;
            // data and message are copied even when the state is not Commited.
            var t = _planNegocioBl.ConsultarDetalle<DetallePlanNegocioViewModel>(empresaId, unidadId, anio);
            r.message = t.Message;
            r.data = t.Result;
            r.state = t.State == TransactionState.Commited;

            return Json(r, JsonRequestBehavior.DenyGet);
        }
    }
}
