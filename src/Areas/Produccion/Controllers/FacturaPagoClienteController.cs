/*
 * Serves the customer invoice payment screens. Menu fills a view model with three option lists,
 * Consultar renders one payment as a partial view, and Crear, Listar and Cancelar answer POSTs
 * with JSON envelopes. Every business call returns a Transaction, and its State decides the
 * response: the view actions stop with a 500 on Error, while the JSON actions still return a body
 * with the message. All JSON results use DenyGet, so MVC refuses to send them to GET requests.
 */
using System.Web;
using System.Web.Mvc;
using BL.Gestion;
using BL.Produccion;
using SelraVia.Areas.Produccion.Models;
using PPE.Utils;
using BL.General;

namespace SelraVia.Areas.Produccion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class FacturaPagoClienteController : Controller
    {
        /// <summary>
        /// Built once per controller instance from the current session model; Listar, Consultar,
        /// Cancelar and the POST Crear all go through it, while Menu uses separate business
        /// objects.
        /// </summary>
        private FacturaPagoClienteBl _pagoClienteBl;
        public FacturaPagoClienteController()
        {
            _pagoClienteBl = new FacturaPagoClienteBl(Sesion.GetSesionModel());
        }

        [HasPermission("PRO-FACTURA_PAGO_CLIENTE_MENU")]
        public ActionResult Menu()
        {
            // Three lookups fill the three option lists in order; the first one whose State is
            // Error ends the request with a 500 carrying its message, so the lists after it are
            // never loaded.
            var model = new CrearFacturaPagoClienteViewModel();
            // Given null rather than the session model that the field's business object receives;
            // the same holds for the tax lookup below.
            EmpresaBl empresaBl = new EmpresaBl(null);
            var transaction = empresaBl.ListarOpcionesPorEstadoActivo<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            model.ListaEmpresas = transaction.Result;
            FacturaPagoClienteTipoBl pagoClienteTipoBl = new FacturaPagoClienteTipoBl();
            transaction = pagoClienteTipoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            model.ListaTipoPagos = transaction.Result;
            FacturaClienteBl facturaClienteBl = new FacturaClienteBl(null);
            transaction = facturaClienteBl.ConsultarImpuestosRetencion<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            model.ListaImpuestos = transaction.Result;
            return View(model);
        }

        [HasPermission("PRO-FACTURA_PAGO_CLIENTE_CREAR")]
        public ActionResult Crear() {
            // Returns the default view with no model; the filled form comes back through the POST
            // overload below.
            return View();  
        }

        [HttpPost]
        [HasPermission("PRO-FACTURA_PAGO_CLIENTE_CREAR")]
        public ActionResult Crear(CrearFacturaPagoClienteViewModel model) {
            var response = new ResponseP();
            // When binding fails, only the message is set and the business object is not called.
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                Transaction _transaction = _pagoClienteBl.Crear<CrearFacturaPagoClienteViewModel>(model);
                // state is assigned only when the State is Ok, while message and data are copied
                // whatever the outcome.
                if (_transaction.State == TransactionState.Ok)
                    response.state = _transaction.State == TransactionState.Ok;
                response.message = _transaction.Message;
                response.data = _transaction.Result;
            }
            return Json(response, JsonRequestBehavior.DenyGet);
        }

        [HttpPost]
        [HasPermission("PRO-FACTURA_PAGO_CLIENTE_LISTAR")]
        public ActionResult Listar(long? empresaId, long? clienteId, long? productoId, long? otId, RequestDT request)
        {
            Transaction _transaction = _pagoClienteBl.Listar<ListarFacturaPagoClienteViewModel>(empresaId, clienteId, productoId, otId, request);
            // error always takes the transaction message, even on success; recordsTotal and data
            // are filled only when the State is not Error.
            var responseData = new ResponseDT
            {
                error = _transaction.Message
            };
            if (_transaction.State == TransactionState.Error)
                return Json(responseData, JsonRequestBehavior.DenyGet);
            responseData.recordsTotal = _transaction.RecordsTotal;
            responseData.data = _transaction.Result;
            return Json(responseData, JsonRequestBehavior.DenyGet);
        }

        [HasPermission("PRO-FACTURA_PAGO_CLIENTE_CONSULTAR")]
        public ActionResult Consultar(long idPagoCliente)
        {
            // This instance is replaced by the transaction result on success, and that result
            // becomes the partial view's model; on Error the request ends with a 500 instead.
            ConsultarDetalleFacturaPagoClienteViewModel model = new ConsultarDetalleFacturaPagoClienteViewModel();
            Transaction _transaction = _pagoClienteBl.ListarPorIdPagoFacturaCliente<ConsultarDetalleFacturaPagoClienteViewModel>(idPagoCliente);
            if (_transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, _transaction.Message);
            model = _transaction.Result;
            return PartialView(model);
        }

        [HttpPost]
        [HasPermission("PRO-FACTURA_PAGO_CLIENTE_CANCELAR")]
        public ActionResult Cancelar(long id)
        {
            Transaction _transaction = _pagoClienteBl.Cancelar(id);
            var response = new ResponseP
            {
                message = _transaction.Message,
                state = _transaction.State == TransactionState.Ok
            };
            // Unlike Crear, data is left unset when cancellation fails; message and state are
            // returned in both cases.
            if (_transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.DenyGet);
            response.data = _transaction.Result;
            return Json(response, JsonRequestBehavior.DenyGet);
        }
    }
}
