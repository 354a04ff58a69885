/*
 * ASP.NET MVC controller for purchase orders linked to a Presupuesto. It serves partial views for
 * the create, consult, cancel and edit forms, and JSON for their submissions and for data-table
 * listings. Each action hands its work to a business-layer object and reads back a transaction
 * carrying State, Result, Message and sometimes RecordsTotal. Load failures become HTTP 500
 * responses or a JSON error, and form posts always answer with a ResponseP. The class-level
 * AuthorizeP and Authorize attributes apply to every action, while HasPermission codes are checked
 * per action where present.
 */
using System.Web.Mvc;
using PPE.Utils;
using BL.Produccion;
using SelraVia.Areas.Produccion.Models;
using BL.Gestion;
using BL.Parametrizacion;
using BL.General;

namespace SelraVia.Areas.Produccion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class PresupuestoOrdenCompraController : Controller
    {
        /// <summary>
        /// Built once per controller instance from the current session model and shared by every
        /// action except the create-form load.
        /// </summary>
        private readonly PresupuestoOrdenCompraBl _presupuestoOrdenCompraBl;

        public PresupuestoOrdenCompraController()
        {
            _presupuestoOrdenCompraBl = new PresupuestoOrdenCompraBl(Sesion.GetSesionModel());
        }


        #region Crear

        /// <summary>
        /// Fills the create form in sequence: providers for the Presupuesto, payment forms, then
        /// the company legal note. The note needs the company id read from the Presupuesto first,
        /// so these last two calls must stay in this order. The first failing call returns 500 with
        /// its message and skips the lookups after it.
        /// </summary>
        [HasPermission("PRO-ORDEN_COMPRA_CREAR")]
        public ActionResult Crear(long id)
        {
            var model = new CrearPresupuestoOrdenCompraViewModel();
            //Proveedores
            var presupuestoBl = new PresupuestoBl(null);
            // The same transaction variable is reassigned by the next three calls, so each of them
            // must return a type assignable to this first one's.
            var transaction = presupuestoBl.ListarOpcionesProveedoresPorPresupuesto<SelectListItem>(id);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaProveedores = transaction.Result;

            //FormaPago

            var formaPagoOrdenBl = new FormaPagoOrdenBl();
            transaction = formaPagoOrdenBl.ConsultarListaFormaPagoOrden<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
           
            model.ListaFormasPago = transaction.Result;

            // Consultar la empresa del presupuesto

            transaction = presupuestoBl.ConsultarEmpresaIdPorPresupuesto(id);
            
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var empresaId = transaction.Result;

            var empresaBl = new EmpresaBl(null);

            // The company id obtained from the Presupuesto selects whose legal note is shown on
            // the order.
            transaction = empresaBl.ConsultarNotaLegalOcPorId(empresaId);
            
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            model.NotaLegal = transaction.Result;

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-ORDEN_COMPRA_CREAR")]
        public ActionResult Crear(CrearPresupuestoOrdenCompraViewModel model)
        {
            // State is only assigned true on success; on an invalid model just the message is set
            // and no business call is made.
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _presupuestoOrdenCompraBl.Crear(model);
                if (transaction.State == TransactionState.Ok)
                    response.state = transaction.State == TransactionState.Ok;
                // Data and message are copied whatever the outcome, so a failed create still
                // reports the business layer's message to the client.
                response.data = transaction.Result;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        #endregion
        #region Listar
        /// <summary>
        /// GET returns the empty list view; its table loads rows through the POST overload below.
        /// </summary>
        [HasPermission("PRO-ORDEN_COMPRA_LISTAR")]
        public ActionResult Listar()
        {
            return PartialView();
        }
        [HttpPost]
        [HasPermission("PRO-ORDEN_COMPRA_LISTAR")]
        public ActionResult Listar(long presupuestoId, RequestDT request)
        {
            var transaction = _presupuestoOrdenCompraBl.Listar<PresupuestoOrdenCompraViewModel>(presupuestoId, request);
            // The business message is placed in error even on success. On failure the response
            // goes out without recordsTotal or data.
            var response = new ResponseDT { error = transaction.Message };
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Consultar
        [HasPermission("PRO-ORDEN_COMPRA_CONSULTAR")]
        public ActionResult Consultar(long id)
        {
            var transaction = _presupuestoOrdenCompraBl.Consultar<ConsultarPresupuestoOrdenCompraViewModel>(id);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            var model = transaction.Result;
            return PartialView(model);
        }
        #endregion


        #region Cancelar
        /// <summary>
        /// Loads the order through Consultar, typed to the cancel view model. The as cast yields
        /// null if Result is of another type.
        /// </summary>
        [HasPermission("PRO-ORDEN_COMPRA_CANCELAR")]
        public ActionResult Cancelar(long id)
        {
            var transaction = _presupuestoOrdenCompraBl.Consultar<CancelarPresupuestoOrdenCompraViewModel>(id);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            var model = transaction.Result as CancelarPresupuestoOrdenCompraViewModel;
            return PartialView(model);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-ORDEN_COMPRA_CANCELAR")]
        public ActionResult Cancelar(CancelarPresupuestoOrdenCompraViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // Same response pattern as the create post: state is true only for an Ok
                // transaction, and data and message are always copied.
                var transaction = _presupuestoOrdenCompraBl.Cancelar(model);
                if (transaction.State == TransactionState.Ok)
                    response.state = transaction.State == TransactionState.Ok;
                response.data = transaction.Result;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion


        #region Editar
        /// <summary>
        /// Editing is gated by the create permission code; the GET loads the current order through
        /// the generic Editar overload.
        /// </summary>
        [HasPermission("PRO-ORDEN_COMPRA_CREAR")]
        public ActionResult Editar(long id)
        {
            var transaction = _presupuestoOrdenCompraBl.Editar<EditarPresupuestoOrdenCompraViewModel>(id);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            var model = transaction.Result as EditarPresupuestoOrdenCompraViewModel;
            return PartialView(model);
        }
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-ORDEN_COMPRA_CREAR")]
        public ActionResult Editar(EditarPresupuestoOrdenCompraViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // The non-generic Editar overload saves the posted model; the response is built
                // the same way as in the create post.
                var transaction = _presupuestoOrdenCompraBl.Editar(model);
                if (transaction.State == TransactionState.Ok)
                    response.state = transaction.State == TransactionState.Ok;
                response.data = transaction.Result;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        /// <summary>
        /// Only the class-level authorization attributes guard this listing, which pages the orders
        /// for the given id using the data-table request.
        /// </summary>
        [HttpPost]
        public ActionResult ListarPorId(long id, RequestDT request)
        {
            var transaction = _presupuestoOrdenCompraBl.ListarPorId<ListarOrdenCompraViewModel,ListarOrdenCompraViewModel.Item>(id, request);
            var response = new ResponseDT { error = transaction.Message };
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarPorProveedor(long id, long versionId, RequestDT request)
        {
            // Filters by provider id and versionId together; the two view model types give the
            // list shape and its item shape.
            var transaction = _presupuestoOrdenCompraBl.ListarPorProveedor<ListarOrdenCompraProveedorViewModel, ListarOrdenCompraViewModel.Item>(id,versionId, request);
            var response = new ResponseDT { error = transaction.Message };
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        public ActionResult ListarPorIdFactura(long id)
        {
            var transaction = _presupuestoOrdenCompraBl.ListarPorIdFactura<ListarOrdenCompraFacruraViewModel>(id);
            // The response is filled before the state check, so both branches return the same
            // JSON, with state telling success from failure.
            var response = new ResponseP { message = transaction.Message, state = transaction.State == TransactionState.Ok, data = transaction.Result };
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// GET with no verb or permission attribute; the tax list is assigned without checking the
        /// transaction state, and the view also receives the order id.
        /// </summary>
        public ActionResult VerImpuestoOrdenCompraFactura(long id)
        {
            ListarImpuestoOrdenCompraFacturaViewModel Item = new ListarImpuestoOrdenCompraFacturaViewModel();
            Item.OrdenCompraId = id;
            var transaction = _presupuestoOrdenCompraBl.ListarImpuestoOrdenCompraFactura<ListarImpuestoOrdenCompraFacturaViewModel.Impuestos>(id);
            Item.ListaImpuestos = transaction.Result;
            return PartialView(Item);
        }

        [HttpPost]
        [HasPermission("GES-PROVEEDOR_LISTAR")]
        public ActionResult ConsultarImpuestosOrdenCompra(long id, RequestDT request)
        {
            // Same business call as the tax view above, but its result goes back as data-table
            // JSON and the action is gated by the provider listing permission.
            var transaction = _presupuestoOrdenCompraBl.ListarImpuestoOrdenCompraFactura<ListarImpuestoOrdenCompraFacturaViewModel.Impuestos>(id);
            var response = new ResponseDT { error = transaction.Message };
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Creates an order from a production order with the create permission; its response
        /// follows the same pattern as the create post.
        /// </summary>
        [HttpPost]
        [HasPermission("PRO-ORDEN_COMPRA_CREAR")]
        public ActionResult CrearApartirOrdenProduccion(CrearApartirOrdenProduccionViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _presupuestoOrdenCompraBl.CrearApartirOrdenProduccion(model);
                if (transaction.State == TransactionState.Ok)
                    response.state = transaction.State == TransactionState.Ok;
                response.data = transaction.Result;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
