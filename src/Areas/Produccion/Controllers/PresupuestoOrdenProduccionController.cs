/*
 * Handles production orders tied to a budget: create, list, view and cancel. GET actions return
 * partial views and POST actions return JSON, with ResponseDT for paged lists and ResponseP
 * carrying state, data and message for create and cancel. The constructor builds
 * PresupuestoOrdenProduccionBl from the current session model, and each action passes through to
 * it. The create form also pulls supplier options, payment forms and a legal note from other
 * business classes. Any business-layer error on a GET becomes an HTTP 500 with the message as its
 * description.
 */
using BL.General;
using BL.Produccion;
using SelraVia.Areas.Produccion.Models;
using PPE.Utils;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class PresupuestoOrdenProduccionController : Controller
    {
        private PresupuestoOrdenProduccionBl _presupuestoOrdenProduccionBl;

        public PresupuestoOrdenProduccionController()
        {
            _presupuestoOrdenProduccionBl = new PresupuestoOrdenProduccionBl(Sesion.GetSesionModel());
        }

        [HasPermission("PRO-ORDEN_PRODUCCION_CREAR")]
        public ActionResult Crear(long id)
        {
            // Fills the form in four steps and stops at the first error with a 500: suppliers for
            // budget id, payment forms, the budget's company, then that company's legal note.
            var model = new CrearOrdenProduccionViewModel(); 
            PresupuestoBl presupuestoBl = new PresupuestoBl(null);
            var transaction = presupuestoBl.ListarOpcionesProveedoresPorPresupuesto<SelectListItem>(id);
            if (transaction.State == TransactionState.Error) { return new HttpStatusCodeResult(500, transaction.Message); }
            model.ListaProveedores = transaction.Result;

            PPE.Utils.Transaction consulta;
            FormaPagoOrdenBl formaPagoOrdenBl = new FormaPagoOrdenBl();
            consulta = formaPagoOrdenBl.ConsultarListaFormaPagoOrden<SelectListItem>();
            if (consulta.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, consulta.Message);
            }
            model.ListaFormasPago = consulta.Result;

            // The company id must be fetched before the legal note, which is looked up by company
            // rather than by budget. The transaction variable is reused for this result.
            transaction = presupuestoBl.ConsultarEmpresaIdPorPresupuesto(id);
            if (transaction.State == TransactionState.Error) { return new HttpStatusCodeResult(500, transaction.Message); }
            var empresaId = transaction.Result;

            BL.Gestion.EmpresaBl empresaLegalBl = new BL.Gestion.EmpresaBl(null);
            transaction = empresaLegalBl.ConsultarNotaLegalOcPorId(empresaId);
            if (transaction.State == TransactionState.Error) { return new HttpStatusCodeResult(500, transaction.Message); }
            model.NotaLegal = transaction.Result;
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-ORDEN_PRODUCCION_CREAR")]
        public ActionResult Crear(CrearOrdenProduccionViewModel model)
        {
            var response = new ResponseP();
            // An invalid form returns JSON with only this message and makes no business-layer
            // call.
            if (!ModelState.IsValid) response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _presupuestoOrdenProduccionBl.Crear(model);
                // state becomes true only on Ok. For any other state it keeps ResponseP's initial
                // value, while data and message are copied in every case.
                if (transaction.State == TransactionState.Ok) response.state = transaction.State == TransactionState.Ok;
                response.data = transaction.Result;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PRO-ORDEN_PRODUCCION_LISTAR")]
        public ActionResult Listar()
        {
            return PartialView();
        }

        [HttpPost]
        [HasPermission("PRO-ORDEN_PRODUCCION_LISTAR")]
        public ActionResult Listar(long presupuestoId,RequestDT request)
        {
            var transaction = _presupuestoOrdenProduccionBl.Listar<PresupuestoOrdenProduccionViewModel>(presupuestoId,request);
            var response = new ResponseDT()
            {
                error = transaction.Message
            };
            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PRO-ORDEN_PRODUCCION_CONSULTAR")]
        public ActionResult Consultar(long id)
        {
            var transaction = _presupuestoOrdenProduccionBl.Consultar<ConsultarPresupuestoOrdenProduccionViewModel>(id);
            if (transaction.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, transaction.Message);
            }

            var consulta = transaction.Result;
            return PartialView(consulta);
        }

        [HasPermission("PRO-ORDEN_COMPRA_CANCELAR")]
        public ActionResult Cancelar(long id)
        {
            // Uses Consultar with the cancel view model as type argument, so the same lookup feeds
            // both the detail view and the cancel form.
            var transaction = _presupuestoOrdenProduccionBl.Consultar<CancelarPresupuestoOrdenProduccionViewModel>(id);
            if (transaction.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, transaction.Message);
            }

            // The as cast yields null if Result isn't a
            // CancelarPresupuestoOrdenProduccionViewModel, and the partial then receives a null
            // model.
            var model = transaction.Result as CancelarPresupuestoOrdenProduccionViewModel;
            return PartialView(model);

        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-ORDEN_COMPRA_CANCELAR")]
        public ActionResult Cancelar(CancelarPresupuestoOrdenProduccionViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid) response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _presupuestoOrdenProduccionBl.Cancelar(model);
                // Same outcome handling as Crear: state is set only on Ok, and data and message
                // are always copied.
                if (transaction.State == TransactionState.Ok) response.state = transaction.State == TransactionState.Ok;
                response.data = transaction.Result;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
