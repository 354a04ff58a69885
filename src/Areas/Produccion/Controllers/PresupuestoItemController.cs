/*
 * Exposes budget item operations as JSON actions: listing the items of a budget version or its
 * executed items, creating, deleting, editing and duplicating items, copying items from another
 * budget, and listing items tied to a supplier, purchase order, production order or invoice
 * volume. Every action delegates to one PresupuestoItemBl built from the session in the
 * constructor and turns its transaction into a response. List actions answer with a ResponseDT
 * holding error, recordsTotal and data. Command actions answer with a ResponseP whose state is
 * true only when the transaction is Ok.
 */
using SelraVia.Areas.Produccion.Models;
using System.Web.Mvc;
using BL.Produccion;
using BL.Gestion;
using PPE.Utils;
using System.Collections.Generic;
using SelraVia.Areas.Trafico;

namespace SelraVia.Areas.Produccion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class PresupuestoItemController : Controller
    {
        /// <summary>
        /// Shared by every action of this controller instance. It is created once, in the
        /// constructor, with the session model read at that moment, so all calls on the instance
        /// use that session's context.
        /// </summary>
        private readonly PresupuestoItemBl _presupuestoItemBl;

        public PresupuestoItemController()
        {
            _presupuestoItemBl = new PresupuestoItemBl(Sesion.GetSesionModel()); 
        }        

        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_LISTAR")]
        public ActionResult Listar(long presupuestoId, long presupuestoVersionId, RequestDT request)
        {
            // Both the budget id and the version id are forwarded together with request,
            // unchanged, to the business layer.
            var transaction = _presupuestoItemBl.Listar<PresupuestoItemViewModel>(presupuestoId, presupuestoVersionId ,request);
            var response = new ResponseDT { error = transaction.Message };

            // The message is always copied into error. On error the response is returned at once
            // with recordsTotal and data unset. The list actions below follow this same pattern.
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_LISTAR")]
        public ActionResult ListarEjecutado(long presupuestoId, long presupuestoVersionId, RequestDT request)
        {
            // Same flow as Listar, but the rows come from ListarEjecutado.
            var transaction = _presupuestoItemBl.ListarEjecutado<PresupuestoItemViewModel>(presupuestoId, presupuestoVersionId, request);
            var response = new ResponseDT { error = transaction.Message };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }



        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_CREAR")]
        public ActionResult Crear(long presupuestoId, long? itemSeleccionadoId = null)
        {
            // itemSeleccionadoId is optional; when the client omits it, null is what reaches
            // Crear.
            var transaction = _presupuestoItemBl.Crear(presupuestoId, itemSeleccionadoId);
            // Unlike the other commands, this response also carries transaction.Result as data, so
            // the client receives what Crear produced.
            var response = new ResponseP() { data = transaction.Result, message = transaction.Message, state = transaction.State == TransactionState.Ok };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_ELIMINAR")]
        public ActionResult Eliminar(long id, long presupuestoId)
        {
            // The owning presupuestoId is sent with the item id, so the business layer gets both
            // the item and its budget.
            var transaction = _presupuestoItemBl.Eliminar(id, presupuestoId);
            var response = new ResponseP { message = transaction.Message, state = transaction.State == TransactionState.Ok };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_EDITAR")]
        public ActionResult EditarListaItems(long id, List<PresupuestoItemEditarViewModel> listaItems)
        {
            // The whole edited list goes in one call, and a single state and message come back for
            // it, not one per item.
            var transaction = _presupuestoItemBl.EditarListaItems(id, listaItems);
            var response = new ResponseP { message = transaction.Message, state = transaction.State == TransactionState.Ok };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_EDITAR")]
        public ActionResult EditarComision(long id, long itemId, bool comisionable)
        {
            // Sets one boolean flag on item itemId of budget id. EditarMandato below has the same
            // shape for the mandato flag.
            var transaction = _presupuestoItemBl.EditarComision(id, itemId, comisionable);
            var response = new ResponseP { message = transaction.Message, state = transaction.State == TransactionState.Ok };
            return Json(response, JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_EDITAR")]
        public ActionResult EditarMandato(long id, long itemId, bool mandato)
        {
            var transaction = _presupuestoItemBl.EditarMandato(id, itemId, mandato);
            var response = new ResponseP { message = transaction.Message, state = transaction.State == TransactionState.Ok };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_CREAR")]
        public ActionResult Duplicar(long presupuestoId, long itemSeleccionadoId)
        {
            // Duplicar and DuplicarPorGrupo take the same arguments and differ only in the
            // business method they call. Neither returns the new items as data.
            var transaction = _presupuestoItemBl.Duplicar(presupuestoId, itemSeleccionadoId);
            var response = new ResponseP { message = transaction.Message, state = transaction.State == TransactionState.Ok };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_CREAR")]
        public ActionResult DuplicarPorGrupo(long presupuestoId, long itemSeleccionadoId)
        {
            var transaction = _presupuestoItemBl.DuplicarPorGrupo(presupuestoId, itemSeleccionadoId);
            var response = new ResponseP { message = transaction.Message, state = transaction.State == TransactionState.Ok };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// This listing and the two that follow carry no HasPermission code, so only the
        /// class-level attributes apply to them. Otherwise they follow the list pattern.
        /// </summary>
        [HttpPost]
        public ActionResult ListarItemsInternosPorProveedor(long proveedorId, long presupuestoId, RequestDT request)
        {
            var transaction = _presupuestoItemBl.ListarItemsInternosPorProveedor<PresupuestoItemInternoPorProveedorViewModel>(proveedorId, presupuestoId, request);
            var response = new ResponseDT { error = transaction.Message };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        public ActionResult ListarItemsInternosPorOrdenCompra(long ordenCompraId, RequestDT request)
        {
            var transaction = _presupuestoItemBl.ListarItemsInternoPorOrdenCompra<PresupuestoItemInternoPorOrdenCompraViewModel>(ordenCompraId, request);
            var response = new ResponseDT { error = transaction.Message };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarItemsInternosPorOrdenProduccion(long ordenProduccionId, RequestDT request)
        {
            var transaction = _presupuestoItemBl.ListarItemsInternoPorOrdenProduccion<PresupuestoItemInternoPorOrdenProduccionViewModel>(ordenProduccionId, request);
            var response = new ResponseDT { error = transaction.Message };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PRO-PRESUPUESTO_ITEM_CREAR")]
        public ActionResult CopiarItemOtroPresupuesto()
        {
            // Fills the copy dialog: the companies open to the current user, as SelectListItem
            // entries, plus the work-order states from TraficoCustom.
            var usuarioEmpresaBl = new UsuarioEmpresaBl(Sesion.GetSesionModel());
            var transaction = usuarioEmpresaBl.ListarOpcionesPorUsuario<SelectListItem>();

            // A failed company lookup answers with HTTP 500 and the business message instead of
            // rendering the partial view.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var model = new CopiarItemOtroPresupuestoViewModel
            {
                ListaEmpresas = transaction.Result,
                ListaOrdenesTrabajoEstado = TraficoCustom.ListaOrdenTrabajoEstados
            };
            return PartialView(model);
        }

        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_ITEM_CREAR")]
        public ActionResult DuplicarOtroPresupuesto(long presupuestoId, List<long> items)
        {
            // The budget's state is read before anything is copied. A value of 1 ends the request
            // with HTTP 500 and a message saying the budget is locked, so no item is duplicated in
            // that case.
            long est = PresupuestoBl.ConsultarEstadoPresupuestoId(presupuestoId);
            if (est == 1)
            {
                return new HttpStatusCodeResult(500, "No se puede editar el presupuesto ya que esta bloqueado");

            }
            else
            {
               
                // items holds the ids to copy into presupuestoId, and they are all passed in one
                // call. Only a single state and message come back for the whole set.
                var transaction = _presupuestoItemBl.DuplicarOtroPresupuesto(presupuestoId, items);
                var response = new ResponseP { message = transaction.Message, state = transaction.State == TransactionState.Ok };
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            

        }

        [HttpPost]
        public ActionResult ConsultarItemOrdenCompra(long id, long versionId, RequestDT request)
        {
            // The purchase-order and production-order lookups take the same id, versionId and
            // request, and differ only in the business method and row type.
            var transaction = _presupuestoItemBl.ConsultarItemOrdenCompra<ListarItemOrdenCompraViewModel>(id, versionId, request);
            var response = new ResponseDT { error = transaction.Message };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ConsultarItemOrdenProduccion(long id, long versionId, RequestDT request)
        {
            var transaction = _presupuestoItemBl.ConsultarItemOrdenProduccion<ListarItemOrdenProduccionViewModel>(id, versionId, request);
            var response = new ResponseDT { error = transaction.Message };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        public ActionResult ConsultarItemOrdenCompraFactura(long id, long volumen, RequestDT request)
        {
            // These two invoice lookups take a volumen value where the lookups above take a
            // version id, and they pass it straight to the business layer.
            var transaction = _presupuestoItemBl.ConsultarItemOrdenCompraFactura<ListarItemOrdenCompraFacturaViewModel>(id, volumen, request);
            var response = new ResponseDT { error = transaction.Message };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ConsultarAsociadoOrdenCompraFactura(long id, long volumen, RequestDT request)
        {
            var transaction = _presupuestoItemBl.ConsultarAsociacionOrdenCompraFactura<ListarAsociadosOrdenCompraFacturaViewModel>(id, volumen, request);
            var response = new ResponseDT { error = transaction.Message };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }



    }
}
