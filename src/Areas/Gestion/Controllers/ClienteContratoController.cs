/*
 * Handles a client's contracts: a listing page with a server-side paged data source, create and
 * edit forms that accept a PDF upload, and a download of the stored document. Every action
 * delegates to business-layer classes that return a Transaction, and on an Error state most
 * actions stop with HTTP 500 carrying its message. The GET and POST form actions share one
 * sequence: look up the client's country, then load the contract types offered for that country
 * into the model's TiposContrato, so the dropdown is rebuilt on every render. Outcome and message
 * reach the views through ViewBag.EstadoProceso and ViewBag.MensajeProceso, and ViewBag.Id always
 * carries the client id.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models.ClienteContrato;
using SelraVia.Helpers;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class ClienteContratoController : Controller
    {
        /// <summary>
        /// Built once per controller instance with the current session model; the create, list,
        /// query and edit calls go through it.
        /// </summary>
        private readonly BL.Gestion.ClienteContratoBl _clienteContratoBl;

        public ClienteContratoController()
        {
            _clienteContratoBl = new BL.Gestion.ClienteContratoBl(Sesion.GetSesionModel());
        }

        [HttpGet]
        public ActionResult Listar(long id)
        {
            ViewBag.Id = id;
            return View();
        }

        [HttpPost]
        public ActionResult Listar(RequestDT request, long id)
        {
            // Filters by client id and applies the paging and search values from the RequestDT.
            var transaction = _clienteContratoBl.Listar<ClienteContratoViewModel>(id, request);
            // The message is copied before the state check; on Error the response is discarded and
            // a 500 is returned instead.
            var response = new ResponseDT(){ error = transaction.Message };
            if(transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public ActionResult Crear(long id)
        {
            // GET starts with -1 and an empty message; the POST actions set the state from the
            // EstadoProceso enum instead.
            ViewBag.EstadoProceso = -1;
            ViewBag.MensajeProceso = "";

            var clienteBl = new BL.Gestion.ClienteBl();
            // The contract types depend on the client's country, so the country id must be
            // resolved before the options can be listed.
            var transaction = clienteBl.ConsultarPais<long>(id);
            if(transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var paisId = transaction.Result;

            var tipoContratoBl = new BL.Parametrizacion.TipoContratoBl();
            transaction = tipoContratoBl.ListarOpcionesPorPais<SelectListItem>(paisId);
            if(transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            
            var model = new RegistroClienteContratoViewModel
            {
                ClienteId = id,
                TiposContrato = transaction.Result
            };
            ViewBag.Id = id;

            return View(model);
        }
        
        /// <summary>
        /// Metodo que crea un contrato del cliente en la base de datos
        /// </summary>
        /// <param name="model">Variable que contiene los datos del formulario</param>
        /// <returns>Vista</returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Crear(RegistroClienteContratoViewModel model)
        {
            // Starts as a warning and only becomes Exitoso when response.state is set, which
            // happens solely after a successful business-layer create.
            ViewBag.EstadoProceso = (int)EstadoProceso.Advertencia;
            ViewBag.MensajeProceso = "";
            var response = new ResponseP();

            // Replaced by every later call; this initial value is never read.
            var transaction = new Transaction();
            if (!ModelState.IsValid)
                ViewBag.MensajeProceso = "Debe diligenciar el formulario correctamente.";
            else
            {
                // Accepts only PDF files, with no size limit on creation.
                transaction = Archivo.CargarArchivo(model.Documento, new List<Archivo.TipoArchivoPermitido>{
                    Archivo.TipoArchivoPermitido.Pdf
                }, (int)Archivo.PesoPermitido.SinLimite);
                if (transaction.State == TransactionState.Error)
                    ViewBag.MensajeProceso = transaction.Message;
                else {
                    // The uploaded file is attached to the model so the business layer stores it
                    // together with the contract.
                    model.DocumentoModel = transaction.Result as ArchivoModel;
                    transaction = _clienteContratoBl.Crear(model);
                    response.state = transaction.State == TransactionState.Ok;     
                    ViewBag.MensajeProceso = transaction.Message;
                }
            }

            // After a successful create the model is replaced by an empty one keeping only
            // ClienteId, so the form is shown blank for another entry.
            if (response.state)
            {
                ViewBag.EstadoProceso = (int)EstadoProceso.Exitoso;
                var id = model.ClienteId;
                model = new RegistroClienteContratoViewModel();
                model.ClienteId = id;
            }

            // Runs whether or not the save worked, because TiposContrato is not posted back and
            // must be reloaded before the view is shown again.
            var clienteBl = new BL.Gestion.ClienteBl();
            transaction = clienteBl.ConsultarPais<long>(model.ClienteId);
            if(transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var paisId = transaction.Result;

            var tipoContratoBl = new BL.Parametrizacion.TipoContratoBl();
            transaction = tipoContratoBl.ListarOpcionesPorPais<SelectListItem>(paisId);
            if(transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.TiposContrato = transaction.Result;

            ViewBag.Id = model.ClienteId;

            return View(model);
        }

        public ActionResult DownloadFile(long id)
        {
            // Looks up the stored document by contract id and returns its bytes with the saved
            // content type and file name as a file download.
            var transaction = _clienteContratoBl.ConsultarDocumento<ArchivoModel>(id);
            var documento = transaction.Result as Helpers.ArchivoModel;
            return File(documento.FileContent, documento.FileContentType, documento.FileName);
        }

        /// <summary>
        /// Metodo GET que carga la vista con la información del contrato
        /// </summary>
        /// <param name="id">Id del contrato</param>
        /// <param name="idCliente">Id del cliente</param>
        /// <returns>Vista</returns>
        public ActionResult Editar(long id, long idCliente)
        {
            // Same initial state as the create form: -1 with an empty message.
            ViewBag.EstadoProceso = -1;
            ViewBag.MensajeProceso = "";

            var transaction = _clienteContratoBl.ConsultarPorId<EdicionClienteContratoViewModel>(id);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            var model = transaction.Result;
            
            var clienteBl = new BL.Gestion.ClienteBl();
            // The country comes from the idCliente argument, not from the loaded contract, and
            // that same id is written into the model's ClienteId below.
            transaction = clienteBl.ConsultarPais<long>(idCliente);
            if(transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var paisId = transaction.Result;

            var tipoContratoBl = new BL.Parametrizacion.TipoContratoBl();
            transaction = tipoContratoBl.ListarOpcionesPorPais<SelectListItem>(paisId);
            if(transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            model.TiposContrato = transaction.Result;
            model.ClienteId = idCliente;
            
            ViewBag.Id = idCliente;

            return View(model);
        }

        /// <summary>
        /// Metodo POST que edita un contrato del cliente
        /// </summary>
        /// <param name="model">Variable que contiene los datos del formulario
        /// Con los datos del contrato</param>
        /// <returns>Vista</returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Editar(EdicionClienteContratoViewModel model)
        {
            // Unlike create, this starts as Exitoso and is lowered to Advertencia on each failure
            // path: invalid model, rejected upload, or an Error from the business layer.
            ViewBag.EstadoProceso = (int)EstadoProceso.Exitoso;
            ViewBag.MensajeProceso = "";
            var response = new ResponseP();

            var transaction = new Transaction();
            if (!ModelState.IsValid)
            {
                ViewBag.EstadoProceso = (int)EstadoProceso.Advertencia;
                ViewBag.MensajeProceso = "Debe diligenciar el formulario correctamente.";
                response.message = "Debe diligenciar el formulario correctamente.";
            }
            else
            {
            // Again only PDF, but limited by UnaMegaByte, unlike the unlimited creation upload.
            transaction = Archivo.CargarArchivo(model.Documento, new List<Archivo.TipoArchivoPermitido>{
                Archivo.TipoArchivoPermitido.Pdf
            }, (int)Archivo.PesoPermitido.UnaMegaByte);
            if (transaction.State == TransactionState.Error)
            {
                ViewBag.EstadoProceso = (int)EstadoProceso.Advertencia;
                ViewBag.MensajeProceso = transaction.Message;
                response.message = transaction.Message;
            } else {
                model.DocumentoModel = transaction.Result as ArchivoModel;

                transaction = _clienteContratoBl.Editar(model);
                // Only an explicit Error lowers the state; the business-layer message is shown in
                // either case.
                if (transaction.State == TransactionState.Error)
                    ViewBag.EstadoProceso = (int)EstadoProceso.Advertencia;
                ViewBag.MensajeProceso = transaction.Message;
                response.state = transaction.State == TransactionState.Ok;     
            }
            }

            // The edited model is kept as posted, not cleared. The dropdown options are rebuilt
            // from the posted ClienteId before the view is rendered again.
            var clienteBl = new BL.Gestion.ClienteBl();
            transaction = clienteBl.ConsultarPais<long>(model.ClienteId);
            if(transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var paisId = transaction.Result;

            var tipoContratoBl = new BL.Parametrizacion.TipoContratoBl();
            transaction = tipoContratoBl.ListarOpcionesPorPais<SelectListItem>(paisId);
            if(transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.TiposContrato = transaction.Result;

            ViewBag.Id = model.ClienteId;

            return View(model);
        }
    }
}
