/*
 * Manages the items linked to a budget item. The GET Listar renders a partial view holding only
 * the item id, and the POST actions list, create, edit and delete links through one business
 * object built from the session model. Paged lists take a RequestDT and answer with a ResponseDT
 * whose recordsTotal and data are set only when the State is not Error. Write actions answer with
 * a ResponseP whose state is true only for Ok. The three lists by supplier, purchase order and
 * production order carry no HasPermission attribute, only the class-level ones.
 */
using BL.Produccion;
using SelraVia.Areas.Produccion.Models;
using PPE.Utils;
using System.Collections.Generic;
using System.Dynamic;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class PresupuestoItemAsociadoController : Controller
    {
        /// <summary>
        /// Created per controller instance from the session model and used by every action except
        /// the GET Listar.
        /// </summary>
        private PresupuestoItemAsociadoBl _presupuestoAsociadoBl;

        public PresupuestoItemAsociadoController()
        {
            _presupuestoAsociadoBl = new PresupuestoItemAsociadoBl(Sesion.GetSesionModel());
        }

        [HasPermission("PRO-PRESUPUESTO_ITEM_ASOCIADO_LISTAR")]
        public ActionResult Listar(long id)
        {
            // Only ItemId is set; no rows are loaded here, since the POST overload takes an itemId
            // and a RequestDT to return them.
            var model = new ListarPresupuestoItemAsociadoViewModel();
            model.ItemId = id;
            return PartialView(model);
        }

        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_ASOCIADO_LISTAR")]
        public ActionResult Listar(long itemId, RequestDT request)
        {
            var transaction = _presupuestoAsociadoBl.Listar<PresupuestoItemAsociadoViewModel>(itemId, request);
            // error always carries the transaction message, even on success; recordsTotal and data
            // stay unset when the State is Error.
            var responseData = new ResponseDT
            {
                error = transaction.Message
            };
            if (transaction.State == TransactionState.Error)
                return Json(responseData, JsonRequestBehavior.DenyGet);
            responseData.recordsTotal = transaction.RecordsTotal;
            responseData.data = transaction.Result;
            return Json(responseData, JsonRequestBehavior.DenyGet);
        }

        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_ASOCIADO_CREAR")]
        public ActionResult Crear(long presupuestoId, long itemId, long? itemAsociadoSeleccionadoId = null)
        {
            // itemAsociadoSeleccionadoId defaults to null when the request omits it and is passed
            // on unchanged, after the budget and item ids.
            var _transaction = _presupuestoAsociadoBl.Crear(presupuestoId,itemId, itemAsociadoSeleccionadoId);
            // Unlike the edit and delete actions, data is returned along with message and state,
            // whatever the outcome.
            var response = new ResponseP
            {
                data = _transaction.Result,
                message = _transaction.Message,
                state = _transaction.State == TransactionState.Ok
            };
            return Json(response, JsonRequestBehavior.DenyGet);
        }

        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_ASOCIADO_EDITAR")]
        public ActionResult EditarListaAsociados(long presupuestoId, long itemId, List<PresupuestoItemEditarAsociadoViewModel> listaAsociados)
        {
            // The whole list of links for the item is sent in one call, and the response holds
            // only message and state, no data.
            Transaction _transaction = _presupuestoAsociadoBl.EditarListaAsociados<PresupuestoItemEditarAsociadoViewModel>(presupuestoId, itemId, listaAsociados);
            var response = new ResponseP
            {
                message = _transaction.Message,
                state = _transaction.State == TransactionState.Ok
            };
            return Json(response, JsonRequestBehavior.DenyGet);
        }

        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_ASOCIADO_ELIMINAR")]
        public ActionResult Eliminar(long itemAsociadoId,long itemId,long presupuestoId)
        {
            // Arguments go in the order associated item, item, budget, which is the reverse of the
            // budget-first order used by Crear and EditarListaAsociados.
            Transaction _transaction = _presupuestoAsociadoBl.Eliminar(itemAsociadoId, itemId, presupuestoId);
            var response = new ResponseP
            {
                message = _transaction.Message,
                state = _transaction.State == TransactionState.Ok
            };
            return Json(response, JsonRequestBehavior.DenyGet);
        }

        [HttpPost]
        public ActionResult ListarItemsAsociadosPorProveedor(long proveedorId, long presupuestoId, RequestDT request)
        {
            // Filters by supplier within one budget and follows the same ResponseDT pattern as the
            // POST Listar.
            var transaction = _presupuestoAsociadoBl.ListarItemsAsociadosPorProveedor<PresupuestoItemAsociadoPorProveedorViewModel>(proveedorId, presupuestoId, request);
            var responseData = new ResponseDT
            {
                error = transaction.Message
            };
            if (transaction.State == TransactionState.Error)
                return Json(responseData, JsonRequestBehavior.DenyGet);
            responseData.recordsTotal = transaction.RecordsTotal;
            responseData.data = transaction.Result;
            return Json(responseData, JsonRequestBehavior.DenyGet);
        }

        [HttpPost]
        public ActionResult ListarPorOrdenCompra(long ordenCompraId, RequestDT request)
        {
            // Same paged pattern, filtered by purchase order alone, with no budget id.
            Transaction transaction = _presupuestoAsociadoBl.ListarPorOrdenCompra<PresupuestoItemAsociadoPorOrdenCompraViewModel>(ordenCompraId, request);
            var responseData = new ResponseDT
            {
                error = transaction.Message
            };
            if (transaction.State == TransactionState.Error)
                return Json(responseData, JsonRequestBehavior.DenyGet);
            responseData.recordsTotal = transaction.RecordsTotal;
            responseData.data = transaction.Result;
            return Json(responseData, JsonRequestBehavior.DenyGet);
        }

        [HttpPost]
        public ActionResult ListarPorOrdenProduccion(long ordenProduccionId, RequestDT request)
        {
            // Same paged pattern, filtered by production order alone.
            Transaction transaction = _presupuestoAsociadoBl.ListarPorOrdenProduccion<PresupuestoItemAsociadoPorOrdenProduccionViewModel>(ordenProduccionId, request);
            var responseData = new ResponseDT
            {
                error = transaction.Message
            };
            if (transaction.State == TransactionState.Error)
                return Json(responseData, JsonRequestBehavior.DenyGet);
            responseData.recordsTotal = transaction.RecordsTotal;
            responseData.data = transaction.Result;
            return Json(responseData, JsonRequestBehavior.DenyGet);
        }
    }
}
