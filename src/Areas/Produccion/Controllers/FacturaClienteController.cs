/*
 * Serves the customer-invoice screens and their AJAX calls by passing every request to one
 * FacturaClienteBl built from the current session. Each business call returns an object with
 * State, Message and Result, and each action turns it into one of four outputs: a full view, a
 * partial view, a paged-grid JSON (ResponseDT), or a JSON envelope with state, message and data
 * (ResponseP). The GET actions Menu and Crear fill the dropdown lists before rendering. The
 * option-list actions supply the choices a form needs, and the POST actions create or cancel
 * invoices.
 */
using PPE.Utils;
using System.Web;
using System.Web.Mvc;
using BL.Produccion;
using SelraVia.Areas.Produccion.Models;
using SelraVia.Helpers;
using BL.Gestion;

namespace SelraVia.Areas.Produccion.Controllers
{
    /// <summary>
    /// Both class-level filters run before every action. Actions that also carry HasPermission need
    /// that permission code as well, while Historico, VerHistorico and the option-list actions rely
    /// only on these two filters.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class FacturaClienteController : Controller
    {
        private FacturaClienteBl _facturaClienteBl;

        public FacturaClienteController()
        {
            // The session model is read once, when the controller is constructed, so every
            // business call in the request uses that session.
            _facturaClienteBl = new FacturaClienteBl(Sesion.GetSesionModel());
        }

        [HasPermission("PRO-FACTURA_CLIENTE_MENU")]
        public ActionResult Menu()
        {
            CrearFacturaClienteViewModel model = new CrearFacturaClienteViewModel();
            // Unlike the invoice business object, EmpresaBl is built with null instead of the
            // session model.
            EmpresaBl empresaBl = new EmpresaBl(null);

            var result = empresaBl.ListarOpcionesPorEstadoActivo<SelectListItem>();
            // If either dropdown source fails, the action returns HTTP 500 with the business
            // message and renders no view, so the page only shows when both lists load.
            if (result.State == TransactionState.Error) return new HttpStatusCodeResult(500, result.Message);
            model.ListaEmpresas = result.Result;


            // The variable declared for the companies call is reused here, so this call must
            // return the same result type.
            result = _facturaClienteBl.ConsultarImpuestosRentables<SelectListItem>();
            if (result.State == TransactionState.Error) return new HttpStatusCodeResult(500, result.Message);
            model.ListaImpuestos = result.Result;

            return View(model);
        }

        [HttpPost]
        [HasPermission("PRO-FACTURA_CLIENTE_LISTAR")]
        public ActionResult Listar(long? empresaId, long? clienteId, long? productoId, long? otId, string fechaInico, string fechaFin,
            RequestDT request)
        {
            // The date bounds are passed to the business layer as the raw strings received.
            var result = _facturaClienteBl.Listar<ListarFacturaClienteViewModel>(empresaId, clienteId, productoId, otId, fechaInico, fechaFin, request);
            // The error field is filled from Message before State is checked. On failure
            // recordsTotal and data are left unset, so the grid gets only the message.
            var response = new ResponseDT() { error = result.Message };
            if (result.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = result.RecordsTotal;
            response.data = result.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PRO-FACTURA_CLIENTE_CONSULTAR")]
        public ActionResult Consultar(long facturaId)
        {
            var model = new ListarFacturaClienteViewModel();
            // The empty model from the line above is discarded and replaced by the business result
            // when the call does not fail.
            var result = _facturaClienteBl.ConsultarDetalleFacturaCliente<ListarFacturaClienteViewModel>(facturaId);
            if (result.State == TransactionState.Error) return new HttpStatusCodeResult(500, result.Message);
                model = result.Result;
                return PartialView(model);
        }

        [HasPermission("PRO-FACTURA_CLIENTE_CREAR")]
        public ActionResult Crear()
        {
            CrearFacturaClienteViewModel model = new CrearFacturaClienteViewModel();
            var result = _facturaClienteBl.ConsultarImpuestosRentables<SelectListItem>();
            if (result.State == TransactionState.Error) return new HttpStatusCodeResult(500, result.Message);
            model.ListaImpuestos = result.Result;
            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-FACTURA_CLIENTE_CREAR")]
        public ActionResult Crear(CrearFacturaClienteViewModel model)
        {
            Transaction result;
            ResponseP response = new ResponseP();

            // When model binding or validation fails, the business layer is not called and only
            // the message is set on the response.
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                result = _facturaClienteBl.Crear(model);
                // The state is assigned only on success, so on failure it keeps whatever value a
                // new ResponseP starts with. Message and data are copied in both cases.
                if (result.State == TransactionState.Ok) response.state = result.State == TransactionState.Ok;
                response.message = result.Message;
                response.data = result.Result;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Historico(long id)
        {
            // No business call is made here: the id is only stored as PresupuestoId so the partial
            // view can carry it.
            VerFacturaClienteViewModel model = new VerFacturaClienteViewModel()
            {
                PresupuestoId = id
            };
            return PartialView(model);
        }

        [HttpPost]
        public ActionResult VerHistorico(long id, RequestDT request)
        {
            // Follows the same paged-grid pattern as Listar: on error the JSON carries only the
            // message.
            var result = _facturaClienteBl.VerHistorico<VerFacturaClienteViewModel>(id, request);
            var response = new ResponseDT() { error = result.Message };
            if (result.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = result.RecordsTotal;
            response.data = result.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-FACTURA_CLIENTE_CANCELAR")]
        public ActionResult Cancelar(long facturaId, long presupuestoId)
        {
            var result = _facturaClienteBl.Cancelar(facturaId, presupuestoId);
            var response = new ResponseP()
            {
                message = result.Message,
                state = result.State == TransactionState.Ok,
                data = result.Result
            };
            // Failure and success both return the same envelope, so the client tells them apart
            // through state.
            if (result.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarOpcionesPorPresupuesto(long id)
        {
            // Failures here still come back as HTTP 200 JSON with state false, not as the HTTP 500
            // used by ListarClientes and ListarProductos.
            var result = _facturaClienteBl.ListarOpcionesPorPresupuesto<SelectListItem>(id);
            var response = new ResponseP()
            {
                message = result.Message,
                state = result.State == TransactionState.Ok,
                data = result.Result
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ConsultarValoresTotales(long id)
        {
            var result = _facturaClienteBl.ConsultarValoresTotales<ConsultarValoresTotalesFacturaClienteViewModel>(id);
            var response = new ResponseP()
            {
                message = result.Message,
                state = result.State == TransactionState.Ok,
                data = result.Result
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ConsultarDetalleFacturaCliente(long facturaId)
        {
            var result = _facturaClienteBl.ConsultarDetalleFacturaCliente<ListarFacturaClienteViewModel>(facturaId);
            var response = new ResponseP()
            {
                message = result.Message,
                state = result.State == TransactionState.Ok,
                data = result.Result
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarClientes(long id)
        {
            ListarFacturaClienteViewModel model = new ListarFacturaClienteViewModel();
            // The client receives the bare option list, not a ResponseP envelope, or HTTP 500 with
            // the message on failure.
            var result = _facturaClienteBl.ConsultarClientes<SelectListItem>(id);
            model.ListaCliente = result.Result;
            if (result.State == TransactionState.Error) return new HttpStatusCodeResult(500, result.Message);
            return Json(result.Result, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarProductos(long id)
        {
            ListarFacturaClienteViewModel model = new ListarFacturaClienteViewModel();
            var result = _facturaClienteBl.ConsultarProductos<SelectListItem>(id);
            model.ListaProducto = result.Result;
            if (result.State == TransactionState.Error) return new HttpStatusCodeResult(500, result.Message);
            return Json(result.Result, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// This action has no HttpPost attribute, so it answers GET requests, and
        /// JsonRequestBehavior.AllowGet is what lets MVC return JSON to a GET.
        /// </summary>
        public ActionResult ListarOts(long empresaId, long clienteId, long productoId)
        {
            ListarFacturaClienteViewModel model = new ListarFacturaClienteViewModel();
            var result = _facturaClienteBl.ConsultarOt<SelectListItem>(empresaId, clienteId, productoId);
            model.ListaOt = result.Result;
            if (result.State == TransactionState.Error) return new HttpStatusCodeResult(500, result.Message);
            return Json(result.Result, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ConsultarDetalleImpuesto(long id)
        {
            // The tax detail is mapped into EditarImpuestoViewModel and returned as bare JSON,
            // with HTTP 500 on failure.
            var result = _facturaClienteBl.ConsultarDetalleImpuesto<EditarImpuestoViewModel>(id);
            if (result.State == TransactionState.Error) return new HttpStatusCodeResult(500, result.Message);
            return Json(result.Result, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult UploadArchivoCrear(HttpPostedFileBase file)
        {
            // The upload is stored as a temporary file of the image type. Whatever UploadP returns
            // as Result is passed to the client in data.
            var result = UploadP.SaveTemporaryFile(file, UploadP.FileTypes.Imagen);
            var response = new ResponseP()
            {
                state = result.State == TransactionState.Ok,
                data = result.Result,
                message = result.Message
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
