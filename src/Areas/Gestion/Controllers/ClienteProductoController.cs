/*
 * Serves the client-product screens. A page with a client filter gets its grid from a POST that
 * returns DataTables-shaped JSON. Partial-view forms handle create and edit, and JSON endpoints
 * save, change state and list a client's active products. Every action except
 * ListaOpcionesPorCliente carries a HasPermission code. GET actions answer HTTP 500 with the
 * business message when a lookup fails, while every POST action answers JSON.
 */
using System.Web.Mvc;
using BL.Gestion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace SelraVia.Areas.Gestion.Controllers
{
    /// <summary>Productos de los clientes y sus subproductos.</summary>
    [AuthorizeP]
    [Authorize]
    public class ClienteProductoController : Controller
    {
        /// <summary>
        /// A single business-layer instance serves the list, save and option actions of this
        /// controller; client options come from a new ClienteBl on each call.
        /// </summary>
        private readonly ClienteProductoBl _clienteProductoBl = new ClienteProductoBl();

        [HasPermission("GES-CLIENTE_PRODUCTO_LISTAR")]
        public ActionResult Listar()
        {
            // The client list fills the page filter; if it cannot be loaded, the page is not
            // rendered at all.
            var transaction = new ClienteBl().ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            return View(new ListarClienteProductoViewModel { ListaClientes = transaction.Result });
        }

        [HttpPost]
        [HasPermission("GES-CLIENTE_PRODUCTO_LISTAR")]
        public ActionResult Listar(ListarClienteProductoViewModel filtro, RequestDT request)
        {
            // Both filter ids come from the posted view model and reach the business layer
            // together with the DataTables paging and search request.
            var transaction = _clienteProductoBl.Listar<ClienteProductoViewModel>(filtro.FiltroClienteId, filtro.FiltroProductoId, request);
            // error carries the business message whatever the outcome; on failure the response
            // goes back with neither count nor rows.
            var response = new ResponseDT { error = transaction.Message };
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-CLIENTE_PRODUCTO_CREAR")]
        public ActionResult Crear()
        {
            var transaction = new ClienteBl().ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            // The create form needs the same client options as the list filter and is returned as
            // a partial view.
            return PartialView(new CrearClienteProductoViewModel { ListaClientes = transaction.Result });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-CLIENTE_PRODUCTO_CREAR")]
        public ActionResult Crear(CrearClienteProductoViewModel model) =>
            Json(ResponseP.Guardar(ModelState.IsValid, () => _clienteProductoBl.Crear(model)));

        [HasPermission("GES-CLIENTE_PRODUCTO_EDITAR")]
        public ActionResult Editar(long id)
        {
            var transaction = _clienteProductoBl.Consultar<EditarClienteProductoViewModel>(id);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            // The record is read with the edit view model type, so the form is filled straight
            // from the query result.
            return PartialView(transaction.Result);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-CLIENTE_PRODUCTO_EDITAR")]
        public ActionResult Editar(EditarClienteProductoViewModel model) =>
            Json(ResponseP.Guardar(ModelState.IsValid, () => _clienteProductoBl.Editar(model)));

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-CLIENTE_PRODUCTO_EDITAR")]
        public ActionResult CambiarEstado(CambiarEstadoClienteProductoViewModel model) => Json(ResponseP.Guardar(true, () => _clienteProductoBl.CambiarEstado(model)));

        /// <summary>Productos activos del cliente: padres de un subproducto y filtro de la lista.</summary>
        [HttpPost]
        public ActionResult ListaOpcionesPorCliente(long? id)
        {
            // A missing id becomes 0 before the lookup; state is true only for an Ok transaction,
            // and data is sent as returned, also on failure.
            var transaction = _clienteProductoBl.ListarOpcionesPorCliente<SelectListItem>(id ?? 0);
            return Json(new ResponseP { state = transaction.State == TransactionState.Ok, data = transaction.Result }, JsonRequestBehavior.AllowGet);
        }
    }
}
