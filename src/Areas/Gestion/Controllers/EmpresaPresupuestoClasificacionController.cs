/*
 * Serves the pages that link a company to budget classifications: a full list view, a JSON feed
 * for that list's table, a create form in a partial view with its post, a delete post, and an
 * option feed for a given company. Each action passes its ids to a business-layer object and turns
 * the returned Transaction into a view, an HTTP 500 result, or a JSON envelope (ResponseDT for the
 * table, ResponseP for the other posts). The company id comes in as the route id and is placed in
 * the list and form models.
 */
using BL.Gestion;
using BL.General;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System;
using System.Web.Mvc;
using utils = PPE.Utils;

namespace SelraVia.Areas.Gestion.Controllers
{
    /// <summary>
    /// Every action passes both the AuthorizeP and the standard Authorize filters, and most actions
    /// also require a HasPermission code.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class EmpresaPresupuestoClasificacionController : Controller
    {
        /// <summary>
        /// Built once per controller instance in the constructor and shared by the list, create,
        /// delete and option actions.
        /// </summary>
        private EmpresaPresupuestoClasificacionBl _empresaPresupuestoClasificacionBl;
        
        public EmpresaPresupuestoClasificacionController()
        {
            _empresaPresupuestoClasificacionBl = new EmpresaPresupuestoClasificacionBl();
        }

        #region Metodos Action

        /// <summary>
        /// Metodo que permite listar los presupuestos clasificacóin
        /// </summary>
        /// <param name="id">Empresa actual</param>
        /// <returns>Vista con el listado de presupuestos clasificación</returns>
        [HasPermission("GES-EMPRESA_PRESUPUESTO_CLASIFICACION_LISTAR")]
        public ActionResult Listar(long id)
        {
            var empresaBl = new EmpresaBl(null);
            // Reads company data into an instance of the requested view-model type; the Result is
            // cast back to that type with as before the id can be set on it.
            var transaction = empresaBl.ConsultarNombreLogo<EmpresaPresupuestoClasificacionListarViewModel>(id);
            if (transaction.State == utils.TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            var result = transaction.Result as EmpresaPresupuestoClasificacionListarViewModel;
            // The route id is copied into the model so the rendered view carries the company id.
            result.EmpresaId = id;

            return View(result);
        }

        /// <summary>
        /// Metodo que permite el listado de los presupuestos clasificación desde ajax
        /// </summary>
        /// <param name="empresaId">Empresa actual</param>
        /// <param name="request">Datos de la tabla (paginación, campos llegados)</param>
        /// <returns>Json para la tabla</returns>
        [HttpPost]
        [HasPermission("GES-EMPRESA_PRESUPUESTO_CLASIFICACION_LISTAR")]
        public ActionResult Listar(long empresaId, utils.RequestDT request)
        {
            // request holds the table's paging and search fields; the transaction's RecordsTotal
            // becomes recordsTotal in the reply.
            var transaction = _empresaPresupuestoClasificacionBl.Listar<EmpresaPresupuestoClasificacionViewModel>(empresaId, request);
            // error is filled before the state check, so the business message is sent back on
            // success as well as on failure.
            var response = new utils.ResponseDT
            {
                error = transaction.Message
            };

            // On error the envelope holds only the message, with no data and no record count.
            if (transaction.State == utils.TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Metodo que te permite formulario para crear una relación de presupuesto clasificación
        /// </summary>
        /// <param name="id">Empresa actual</param>
        /// <returns>Partial view con el formulario de crear</returns>
        [HasPermission("GES-EMPRESA_PRESUPUESTO_CLASIFICACION_CREAR")]
        public ActionResult Crear(long id)
        {
            var model = new EmpresaPresupuestoClasificacionCrearViewModel
            {
                EmpresaId = id
            };
            // ListarOpciones is called without the company id, and its options fill the form's
            // classification dropdown.
            var clasificacionBl = new ClasificacionPresupuestoBl();
            var transaction = clasificacionBl.ListarOpciones<SelectListItem>();
            if (transaction.State == utils.TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaction.Message);
            model.ListaPresupuestosClasificaciones = transaction.Result;
            return PartialView(model);
        }

        /// <summary>
        /// Receives the posted create form and replies with a ResponseP whose state is true only
        /// when the business layer reports Ok, along with its message.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_PRESUPUESTO_CLASIFICACION_CREAR")]
        public ActionResult Crear(EmpresaPresupuestoClasificacionCrearViewModel model)
        {
            // Invalid bound data stops here with a fixed message, and the business layer is not
            // called.
            if (!ModelState.IsValid)
                return Json(new utils.ResponseP { message = "Debes diligenciar el formulario correctamente.", state = false });
            var transaction = _empresaPresupuestoClasificacionBl.Crear(model);
            var response = new utils.ResponseP
            {
                message = transaction.Message,
                state = transaction.State == utils.TransactionState.Ok
            };

            return Json(response);
        }

        /// <summary>
        /// Metodo que permite eliminar una relación presupuesto clasificación
        /// </summary>
        /// <param name="id">Objeto a eliminar</param>
        /// <returns>Results</returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_PRESUPUESTO_CLASIFICACION_ELIMINAR")]
        public ActionResult Eliminar(long id)
        {
            // id names the relation record to remove, not the company.
            var transaction = _empresaPresupuestoClasificacionBl.Eliminar(id);

            var response = new utils.ResponseP { message = transaction.Message, state = transaction.State == utils.TransactionState.Ok };

            return Json(response);
        }

        #endregion Metodos Action
        /// <summary>
        /// Returns, for company id, the select-list options built by the business layer as data,
        /// with state and message from the same transaction; only the class-level authorization
        /// attributes apply here.
        /// </summary>
        [HttpPost]
        public ActionResult ListarOpcionesPorEmpresa(long id)
        {
            Transaction transaction = _empresaPresupuestoClasificacionBl.ListarOpcionesPorEmpresa<SelectListItem>(id);

            ResponseP response = new ResponseP
            {
                data = transaction.Result,
                state = transaction.State == TransactionState.Ok,
                message = transaction.Message
            };
            return Json(response);
        }
    }
}
