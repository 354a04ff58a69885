/*
 * Handles supplier invoice payments in MVC, rendering the menu, creation, detail and cancellation
 * views and answering AJAX posts. Every action delegates to the FacturaPagoProveedorBl built in
 * the constructor from the current session model. The lookup actions feed one another: companies
 * first, then clients by company, products, and work orders filtered by company, client and
 * product, whose ids become the filters of Listar. View and lookup actions turn a business-layer
 * error into HTTP 500. Crear, Cancelar, ListarEmpresas and Listar instead report errors inside a
 * JSON payload.
 */
using BL.Produccion;
using BL.Reportes;
using Excel;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;
using SelraVia.Helpers;
using System.Web.Mvc;
using System.IO;
using System;
using System.Web;

namespace SelraVia.Areas.Produccion.Controllers
{
    // controlador para las funciones de factura de pago proveedor
    [AuthorizeP]
    [Authorize]
    public class FacturaPagoProveedorController : Controller
    {
        private FacturaPagoProveedorBl _pagoProveedorBl;
        private BuscarPresupuestoBl _buscarPresupuestoBl;

        // contructor para inicializar
        public FacturaPagoProveedorController()
        {
            _buscarPresupuestoBl = new BuscarPresupuestoBl();
            // The session model is read once at construction, so every call on this business
            // object works in the context of the user whose request created the controller.
            _pagoProveedorBl = new FacturaPagoProveedorBl(Sesion.GetSesionModel());
        }

        // hace el llamado a la vista principal de factura proveedor
        [HasPermission("PRO-FACTURA_PAGO_PROVEEDOR_MENU")]
        public ActionResult Menu()
        {
            // Menu and the GET Crear build the same model with the retention tax list; the form's
            // tax options come only from this list.
            CrearFacturaPagoProveedorViewModel modelo = new CrearFacturaPagoProveedorViewModel();

            // lista de impuestos de retención
            BL.Produccion.FacturaClienteBl _facturaClienteBl = new FacturaClienteBl();
            var transaccionImpuestos = _facturaClienteBl.ConsultarImpuestosRetencion<SelectListItem>();
            // If the tax query fails, the BL message is sent back as an HTTP 500 instead of
            // rendering the view with an empty list.
            if (transaccionImpuestos.State.Equals(TransactionState.Error))
                return new HttpStatusCodeResult(500, transaccionImpuestos.Message);

            modelo.ListaImpuestos = transaccionImpuestos.Result;

            return View(modelo);
        }

        // retorna la vista de crear pago de proveedor
        [HasPermission("PRO-FACTURA_PAGO_PROVEEDOR_CREAR")]
        public ActionResult Crear()
        {
            CrearFacturaPagoProveedorViewModel modelo = new CrearFacturaPagoProveedorViewModel();

            BL.Produccion.FacturaClienteBl _facturaClienteBl = new FacturaClienteBl();
            var transaccionImpuestos = _facturaClienteBl.ConsultarImpuestosRetencion<SelectListItem>();
            if (transaccionImpuestos.State.Equals(TransactionState.Error))
                return new HttpStatusCodeResult(500, transaccionImpuestos.Message);

            modelo.ListaImpuestos = transaccionImpuestos.Result;

            return View(modelo);
        }

        // realiza el llamado a BL para agregar este pago de proveedor
        [HttpPost]
        [HasPermission("PRO-FACTURA_PAGO_PROVEEDOR_CREAR")]
        public ActionResult Crear(CrearFacturaPagoProveedorViewModel model)
        {
            Transaction transaction;
            ResponseP response = new ResponseP();

            // valida que el modelo sea valido
            if (!ModelState.IsValid)
            {
                // An invalid form never reaches the business layer; the client gets HTTP 200 JSON
                // with this message and a state left at its default.
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                // traslado de archivos adjuntos
                if (model.Adjuntos != null)
                {
                    foreach (var archivo in model.Adjuntos)
                    {
                        // Each attachment uploaded earlier as a temporary file is copied into the
                        // Produccion/FacturaProveedor area; the first failed copy stops the loop
                        // and the whole request with HTTP 500.
                        transaction = UploadP.CopyTemporaryFile(archivo.Name, archivo.Path, "Produccion/FacturaProveedor");
                        if (transaction.State.Equals(TransactionState.Error)) return new HttpStatusCodeResult(500, transaction.Message);
                        FileP file = (transaction.Result as FileP);
                        // The stored path returned by the copy, not the temporary one, is what
                        // gets saved, paired with the user's original file name.
                        model.ListaAdjuntos.Add(new CrearFacturaPagoProveedorViewModel.Adjunto
                        {
                            Nombre = archivo.OriginalName,
                            Ruta = file.Path
                        });
                        // This is overwritten on every pass, so it ends up holding the path of the
                        // last attachment; with three files it is the third file's path.
                        model.AdjuntoComprimido = file.Path;
                    }
                }
                // llama el método de BL
                transaction = _pagoProveedorBl.Crear<CrearFacturaPagoProveedorViewModel.Adjunto>(model);
                // The state is set only when the BL reports Ok, otherwise it keeps its default,
                // while the message and result are passed back in both cases.
                if (transaction.State.Equals(TransactionState.Ok)) response.state = transaction.State.Equals(TransactionState.Ok);
                var message = transaction.Message;
                response.message = message;
                response.data = transaction.Result;
            }
            // retorna un json con la respuesta
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        // consulta el listado de opciones de empresa permitidas para este usuario
        [HttpPost]
        public ActionResult ListarEmpresas()
        {
            // Returns the companies this user may pick, as select items in a ResponseP; on error
            // the client gets state false, the BL message and no data.
            var transaccion = _pagoProveedorBl.ListarOpcionesEmpresasPermitidas<SelectListItem>();
            ResponseP response = new ResponseP()
            {
                message = transaccion.Message,
                state = transaccion.State.Equals(TransactionState.Ok)
            };
            if (transaccion.State.Equals(TransactionState.Error)) return Json(response, JsonRequestBehavior.AllowGet);
            response.data = transaccion.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        // consulta los clientes por empresa 
        [HttpPost]
        public ActionResult ListarClientes(long id)
        {
            CrearFacturaClienteViewModel modelo = new CrearFacturaClienteViewModel();
            // The id is the company whose clients are listed; the list is returned as a bare JSON
            // array, not wrapped in ResponseP, so callers read the array directly.
            var transaccion = _pagoProveedorBl.ConsultarClientes<SelectListItem>(id);
            modelo.ListaClientes = transaccion.Result;
            if (transaccion.State.Equals(TransactionState.Error))
                return new HttpStatusCodeResult(500, transaccion.Message);

            return Json(transaccion.Result, JsonRequestBehavior.AllowGet);
        }

        // consulta los productos
        [HttpPost]
        public ActionResult ListarProductos(long id)
        {
            CrearFacturaClienteViewModel modelo = new CrearFacturaClienteViewModel();
            // Like ListarClientes, this returns the product select items as a bare array, with
            // failures becoming HTTP 500.
            var transaccion = _pagoProveedorBl.ConsultarProductos<SelectListItem>(id);
            modelo.ListaProductos = transaccion.Result;
            if (transaccion.State.Equals(TransactionState.Error))
                return new HttpStatusCodeResult(500, transaccion.Message);

            return Json(transaccion.Result, JsonRequestBehavior.AllowGet);
        }

        // consulta las ots por empresa, cliente y producto
        [HttpPost]
        public ActionResult ListarOts(long empresaId, long clienteId,long productoId)
        {
            CrearFacturaClienteViewModel modelo = new CrearFacturaClienteViewModel();
            // The work orders offered depend on all three selected ids, so the client must choose
            // company, client and product before this call.
            var transaccion = _pagoProveedorBl.ConsultarOt<SelectListItem>(empresaId, clienteId,productoId);
            modelo.ListaOrdenTrabajo = transaccion.Result;
            if (transaccion.State.Equals(TransactionState.Error))
                return new HttpStatusCodeResult(500, transaccion.Message);

            return Json(transaccion.Result, JsonRequestBehavior.AllowGet);
        }

        // retorna consulta de pago proveedor
        [HttpPost]
        [HasPermission("PRO-FACTURA_PAGO_PROVEEDOR_LISTAR")]
        public ActionResult Listar(long? empresaId, long? clienteId, long? productoId ,long? otId, RequestDT request)
        {
            // Any null filter is passed on unchanged, and the request object carries the grid's
            // paging and sorting to the BL.
            var transaccion = _pagoProveedorBl.Listar<ListarFacturaPagoProveedorViewModel>( empresaId, clienteId,  productoId,  otId,request);
            ResponseDT response = new ResponseDT()
            {
                error = transaccion.Message
            };
            // On error only the error field is filled, so the grid gets no rows and the default
            // record count.
            if (transaccion.State.Equals(TransactionState.Error)) return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PRO-FACTURA_PAGO_PROVEEDOR_CONSULTAR")]
        public ActionResult Consultar(long idPagoProveedor)
        {
            // This empty model is replaced by the BL result below; it is used only if that line is
            // reached.
            ConsultarDetalleFacturaPagoProveedorViewModel modelo = new ConsultarDetalleFacturaPagoProveedorViewModel();
            var transaccion = _pagoProveedorBl.ListarPorIdPagoProveedor<ConsultarDetalleFacturaPagoProveedorViewModel>(idPagoProveedor);
            if (transaccion.State.Equals(TransactionState.Error))
                return new HttpStatusCodeResult(500, transaccion.Message);

            modelo = transaccion.Result;

            // The detail is rendered as a partial view, meant to be loaded into an existing page
            // rather than as a full page.
            return PartialView(modelo);
        }

         [HasPermission("PRO-FACTURA_PAGO_PROVEEDOR_CANCELAR")]
        public ActionResult Cancelar(long idPagoProveedor,long idFactura,long idOrdenCompra)
        {
            // This GET does not call the business layer; it only renders the cancellation form
            // with the payment, invoice and purchase order ids prefilled.
            var modelo = new CierrePagoViewModel();
            ViewBag.IdPagoProveedor = idPagoProveedor;
            modelo.idPagoProveedor = idPagoProveedor;
            modelo.idFactura = idFactura;
            modelo.idOrdenCompra = idOrdenCompra;
            return PartialView(modelo);
        }

        [HttpPost]
        [HasPermission("PRO-FACTURA_PAGO_PROVEEDOR_CANCELAR")]
        public ActionResult Cancelar( CierrePagoViewModel model)
        {
            ResponseP response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var usuarioId = Sesion.GetId();
                // This requires a user id in the session; if GetId returns null, reading Value
                // throws before any cancellation is attempted.
                model.UsuarioId = usuarioId.Value;
                var transaction = _pagoProveedorBl.CancelarPagoProveedor(model);
                // The state is true only for an Ok result, so the client can tell a completed
                // cancellation from any other outcome.
                response.state = transaction.State.Equals(TransactionState.Ok);
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
