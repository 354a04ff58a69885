using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using BL.General;
using SelraVia.Areas.Produccion.Models;
using BL.Produccion;
using BL.Gestion;
using BL.Parametrizacion;
using BL.Trafico;
using PPE.Utils;
using SelraVia.Helpers;

namespace SelraVia.Areas.Produccion.Controllers
{
    /// <summary>
    /// These class-level filters apply to every action, including CrearUpload, ConsultarFactura and
    /// ConsultarFacturaOrden, which carry no HasPermission attribute of their own.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class FacturaProveedorController : Controller
    {

        private FacturaProveedorBl _facturaProveedorBl;


        public FacturaProveedorController()
        {
            // The business layer is built with the session model read when the controller is
            // constructed. The default MVC factory creates one controller per request, so each
            // request gets the session of that request.
            _facturaProveedorBl = new FacturaProveedorBl(Sesion.GetSesionModel());
        }

        /// <summary>
        /// Muestra el menu de facturas de proveedor
        /// </summary>
        /// <returns></returns>
        [HasPermission("PRO-FACTURA_PROVEEDOR_MENU")]
        public ActionResult Menu()
        {
            return View();
        }

        /// <summary>
        /// muestra la vista para crear una nueva factura de proveedor
        /// de una orden de compra
        /// </summary>
        /// <returns></returns>
        [HasPermission("PRO-FACTURA_PROVEEDOR_CREAR")]
        public ActionResult Crear(long id)
        {
            //Se crea view model vacio
            var viewModel = new CrearFacturaProveedorViewModel();
            //Se crea la instancia de la capa de negocio
            var bl = new PresupuestoOrdenCompraBl(null);
            //Se consulta el valor del documento de la orden de compra
            var transac = bl.ConsultarValorDocumento<CrearFacturaProveedorViewModel>(id);
            //Se reemplaza por la variable de resultado de la consulta
            viewModel = transac.Result;
            //Creamos la instancia de la capa de negocio de tipo documento
            var blTipo = new FacturaTipoDocumentoBl();
            //Se Consulta el listado de tipo de documentos
            transac = blTipo.ListarOpciones<SelectListItem>();
            //Se mira que exista en la variable de resultado
            viewModel.ListaTipos = transac.Result;
            //Se redirecciona al modal con el viewmodel para personalizar
            return PartialView(viewModel);
        }

        /// <summary>
        /// crea una nueva factura de proveedor con sus adjuntos
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PRO-FACTURA_PROVEEDOR_CREAR")]
        public ActionResult Crear(CrearFacturaProveedorViewModel model)
        {
            //Modelo de respuesta
            ResponseP response = new ResponseP();
            //Validacion modelo
            if (!ModelState.IsValid)
            {
                //Retornamos respuesta
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                //transaccion
                Transaction transac;
                //Miramos si hay adjuntos
                if (model.Adjuntos != null)
                {
                    //Numero de adjuntos
                    var numImages = model.Adjuntos.Count;

                    //Se mira si hay mas de uno
                    if (numImages > 1)
                    {
                        //Instanciar una lista de strings
                        var adjuntoOp = new List<string>();
                        //convertimos la lista de archivos temporales a definitivos
                        foreach (var file in model.Adjuntos)
                        {
                            //Convertir el archivo temporal en uno definitivo
                            transac = UploadP.CopyTemporaryFile(file.Name, file.Path,
                                "Produccion/FacturaProveedor");
                            //Si hay un error
                            if (transac.State == TransactionState.Error)
                            {
                                // With two or more attachments, each file is copied and then all
                                // are zipped. A copy error on any file stops the request here,
                                // before the zip is built and before the business layer is called.
                                return new HttpStatusCodeResult(500, transac.Message);
                            }
                            //De resultado sera el path
                            var fileGlobal = transac.Result as FileP;
                            //Se agrega
                            model.ListaAdjuntos.Add(
                                new CrearFacturaProveedorViewModel.Adjunto()
                                {
                                    Nombre = file.OriginalName,
                                    Ruta = fileGlobal.Path
                                });
                            //Se agrega el path a la lista para comprimir
                            adjuntoOp.Add(fileGlobal.Path);
                        }

                        //Comprimimos archivo
                        transac = UploadP.GenerateZip(adjuntoOp,
                            "Produccion/FacturaProveedor", null);
                        //Si hay un error
                        if (transac.State == TransactionState.Error)
                        {
                            //Retornamos mensaje patron
                            return new HttpStatusCodeResult(500, transac.Message);
                        }
                        //De resultado sera el path del zip
                        var fileZip = transac.Result as FileP;
                        //Pasamos el path del zip
                        model.AdjuntoComprimido = fileZip.Path;
                    }
                    //Si solo hay 1
                    else
                    {
                        //Lo convertimos directamente sin comprimir
                        foreach (var file in model.Adjuntos)
                        {
                            //Convertir el archivo temporal en uno definitivo
                            transac = UploadP.CopyTemporaryFile(file.Name, file.Path,
                                "Produccion/FacturaProveedor");
                            //Si hay un error
                            if (transac.State == TransactionState.Error)
                            {
                                // This branch runs for exactly one attachment, and also for a
                                // posted but empty list. With one file, its permanent path goes
                                // into both ListaAdjuntos and AdjuntoComprimido, so the invoice
                                // always has a single downloadable path whether it has one file or
                                // many. An empty list skips the loop and leaves AdjuntoComprimido
                                // as it was posted.
                                return new HttpStatusCodeResult(500, transac.Message);
                            }
                            //De resultado sera el path
                            var fileGlobal = transac.Result as FileP;
                            //Se agrega
                            model.ListaAdjuntos.Add(
                                new CrearFacturaProveedorViewModel.Adjunto()
                                {
                                    Nombre = file.OriginalName,
                                    Ruta = fileGlobal.Path
                                });
                            //Pasamos el path del archivo
                            model.AdjuntoComprimido = fileGlobal.Path;
                        }
                    }
                }

                //Se envia a la capa de negocio
                transac = _facturaProveedorBl.Crear<
                        CrearFacturaProveedorViewModel.Adjunto>(
                    model);

                //Validacion en caso de error
                if (transac.State == TransactionState.Ok)
                {
                    // State is only set when the business layer reports Ok. Any other outcome
                    // keeps the initial value of ResponseP.state, while the message and result
                    // below are still sent.
                    response.state = transac.State == TransactionState.Ok;
                }
                //message
                var message = transac.Message;
                //mandamos respuesta
                response.message = message;
                // Result goes to the client whatever the transaction state, so on failure it
                // carries whatever the business layer returned.
                response.data = transac.Result;
            }

            //Retornamos respuesta
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Sube un archivo al repositorio
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult CrearUpload(HttpPostedFileBase file)
        {
            // The upload is saved only as a temporary file, with no type restriction
            // (FileTypes.All). Crear is where temporary attachments are copied to permanent
            // storage with CopyTemporaryFile.
            var transac = UploadP.SaveTemporaryFile(file, UploadP.FileTypes.All);
            // State, data and message mirror the transaction as they are, so a failed save still
            // reaches the client with its message and state false.
            var response = new ResponseP()
            {
                state = transac.State == TransactionState.Ok,
                data = transac.Result,
                message = transac.Message
            };

            //Se envia el mensaje de la transaccion
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lista las facturas de una orden de compra.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
		[HasPermission("PRO-FACTURA_PROVEEDOR_LISTAR")]
		public ActionResult ListarPorId(long id, RequestDT request)
        {
            //Consultamos datos
            var transac = _facturaProveedorBl .ListarPorId< ListarFacturaViewModel>(
                id,request);
            //Preparamos la respuesta
            var response = new ResponseDT()
            {
                error = transac.Message,
            };

            //Comprobar si existio un error en la transaccion
            if (transac.State == TransactionState.Error)
            {
                //Retorno la respuesta
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            //Recirecciono el total de registros
            response.recordsTotal = transac.RecordsTotal;

            //Reasigno la data
            response.data = transac.Result;

            //Retorno la respuesta
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lista los tipos de documento de la factura.
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [HasPermission("PRO-FACTURA_PROVEEDOR_LISTAR")]
        public ActionResult ListarTipoDocumento()
        {
            //Instancia de la capa de negocio de tipos de documento
            var bl = new FacturaTipoDocumentoBl();
            //Respuesta del combobox
            var transac = bl.ListarOpciones<SelectListItem>();
            //Modelo
            var model = new ResponseP()
            {
                message = transac.Message,
                state = transac.State == TransactionState.Ok
            };
            //Validacion transaccional
            if (transac.State == TransactionState.Error)
            {
                // On error, data stays unset and the client only gets the message with state
                // false.
                return Json(model, JsonRequestBehavior.AllowGet);
            }

            //Se asigna la informacion devuelta
            model.data = transac.Result;

            //Retornamos la lista
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lista los detalles de los anticipos de factura con pocas propiedades.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="request"></param>
        /// <returns></returns>
        [HttpPost]
        [HasPermission("PRO-FACTURA_PROVEEDOR_LISTAR")]
        public ActionResult ListarAnticipo( long id,RequestDT request)
        {
            //Consultamos datos
            var transac = _facturaProveedorBl.ListarAnticipo<ListarAnticipoFacturaViewModel>(
                id, request);
            //Preparamos la respuesta
            var response = new ResponseDT()
            {
                error = transac.Message,
            };

            //Comprobar si existio un error en la transaccion
            if (transac.State == TransactionState.Error)
            {
                //Retorno la respuesta
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            //Recirecciono el total de registros
            response.recordsTotal = transac.RecordsTotal;

            //Reasigno la data
            response.data = transac.Result;

            //Retorno la respuesta
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Cancels the given factura under the given id. On error, only the message and state false
        /// are returned.
        /// </summary>
        [HttpPost]
        [HasPermission("PRO-FACTURA_PROVEEDOR_CANCELAR")]
        public ActionResult Cancelar(long id, long factura)
        {
            //Se cancela la factura
            var transac = _facturaProveedorBl.Cancelar(id, factura);
            //Modelo de respuesta
            var model = new ResponseP()
            {
                message = transac.Message,
                state = transac.State == TransactionState.Ok
            };
            //Validacion transaccional
            if (transac.State == TransactionState.Error)
            {
                return Json(model, JsonRequestBehavior.AllowGet);
            }

            // Data is only attached when the cancellation did not end in error.
            model.data = transac.Result;

            return Json(model, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the invoice looked up by id, wrapped in a ResponseP. The error path mirrors the
        /// other JSON actions.
        /// </summary>
        [HttpPost]
        public ActionResult ConsultarFactura(long id)
        {
            //Se busca la factura
            var transac = _facturaProveedorBl.ConsultarFactura<ConsultarFacturaProveedor>(id);

            //Modelo de respuesta
            var model = new ResponseP()
            {
                message = transac.Message,
                state = transac.State == TransactionState.Ok
            };
            //Validacion transaccional
            if (transac.State == TransactionState.Error)
            {
                // On error, data stays unset and the client only gets the message with state
                // false.
                return Json(model, JsonRequestBehavior.AllowGet);
            }

            model.data = transac.Result;

            return Json(model, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Lista las facturas de proveedor segun los filtros
        /// </summary>
        /// <returns></returns>
        [HttpPost]
        [HasPermission("PRO-FACTURA_PROVEEDOR_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            var transac = _facturaProveedorBl.Listar<ListaFacturasViewModel>(
                request);
            var response = new ResponseDT()
            {
                error = transac.Message,
            };
            // The error field is filled with the transaction message even on success. On error,
            // recordsTotal and data stay unset.
            if (transac.State == TransactionState.Error)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            // The total comes from the business layer, not from the size of the returned page.
            response.recordsTotal = transac.RecordsTotal;
            response.data = transac.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Muestra la vista de consulta de las facturas de una compra
        /// </summary>
        /// <param name="ordenCompraId"></param>
        /// <returns></returns>
        [HasPermission("PRO-FACTURA_PROVEEDOR_CONSULTAR")]
        public ActionResult Consultar(long ordenCompraId)
        {
            // This empty instance is replaced by the query result when the query succeeds. It is
            // never rendered on error, because that path returns 500.
            var viewModel = new ConsultarDetalleFacturaViewModel();
            //Se consultan los facturas de la orden de compra
            var transac = _facturaProveedorBl.ListarPorOrdenCompra<
                    ConsultarDetalleFacturaViewModel>
                (ordenCompraId);

            // This action renders a partial view, so an error is reported as an HTTP 500 with the
            // transaction message rather than as JSON.
            if (transac.State == TransactionState.Error)
            {
                //Retornar error
                return new HttpStatusCodeResult(500, transac.Message);
            }
            // If the query succeeds but returns no result, the partial view is rendered with a
            // null model.
            viewModel = transac.Result;

            return PartialView(viewModel);
        }

        /// <summary>
        /// Consulta la factura de una orden de compra
        /// </summary>
        /// <param name="ordenId"></param>
        /// <param name="factura"></param>
        /// <returns></returns>
        [HttpPost]
        public ActionResult ConsultarFacturaOrden(long? ordenId, string factura)
        {
            //Se consultan los datos
            var transac = _facturaProveedorBl.ConsultarFacturaOrden<
                ConsultarDetalleFacturaViewModel>(ordenId, factura);
            //Modelo de respuesta
            var model = new ResponseP()
            {
                message = transac.Message,
                state = transac.State == TransactionState.Ok
            };
            //Validacion transaccional
            if (transac.State == TransactionState.Error)
            {
                // On error, the attachment path is not converted and data stays unset.
                return Json(model, JsonRequestBehavior.AllowGet);
            }

            // A successful query can still return no invoice. The null checks keep the path
            // conversion from dereferencing it, and data is then sent as null.
            if (transac.Result!=null) {
                if (transac.Result.AdjuntoComprimido !=null) {
                    // Url.Content turns an application-relative path into one the browser can use.
                    // For example, "~/Files/x.zip" with the app hosted under /app becomes
                    // "/app/Files/x.zip". A path without "~" is returned unchanged.
                    string path = Url.Content(transac.Result.AdjuntoComprimido);
                    transac.Result.AdjuntoComprimido = path ;
                }
            }
            model.data = transac.Result;

            return Json(model, JsonRequestBehavior.AllowGet);
        }

    }
}
