/*
 * An ASP.NET MVC controller for contracts tied to a company id. It lists them as JSON, shows and
 * handles a creation form with a PDF upload, and streams a stored contract document back. Each
 * action requires a named permission, delegates to EmpresaClienteContratosBl, and turns a Failed
 * transaction state into an error response. Posted forms don't carry their dropdown options, so
 * the GET form and every failed POST reload the company's client list and reuse the fixed
 * contract-type list.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using BL.Gestion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Helpers;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class EmpresaClienteContratosController : Controller
    {
        private EmpresaClienteContratosBl _empresaclienteContratosBl;
        private List<SelectListItem> ListaTipoContrato;
        public EmpresaClienteContratosController()
        {
            _empresaclienteContratosBl = new EmpresaClienteContratosBl();
            // The contract-type options are hardcoded and rebuilt for each controller instance;
            // the form posts back the Value strings "1" to "3".
            ListaTipoContrato = new List<SelectListItem>()
            {
                new SelectListItem()
                {
                    Value="1",
                    Text="FEE"
                },
                new SelectListItem()
                {
                    Value="2",
                    Text="MANDATO"
                },
                new SelectListItem()
                {
                    Value="3",
                    Text="SERVICIOS"
                }
            };
        }
        [HasPermission("GES-EMPRESA_CLIENTE_CONTRATOS_LISTAR")]
        public ActionResult Listar(long id)
        {
            var model = new EmpresaClienteContratosViewModel
            {
                EmpresaId = id
            };
            return View(model);
        }

        [HttpPost]
        [HasPermission("GES-EMPRESA_CLIENTE_CONTRATOS_LISTAR")]
        public ActionResult Listar(long id, RequestDT request)
        {
            var transaction = _empresaclienteContratosBl.Listar<EmpresaClienteContratosViewModel>(id, request);
            // The error field is set before the state check, so a successful transaction's message
            // is sent too.
            var response = new ResponseDT()
            {
                error = transaction.Message
            };
            // On failure only the error is returned, and recordsTotal and data keep their
            // defaults.
            if (transaction.State == TransactionState.Failed) return Json(response, JsonRequestBehavior.DenyGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.DenyGet);
        }


        [HasPermission("GES-EMPRESA_CLIENTE_CONTRATOS_CREAR")]
        public ActionResult Crear(long id)
        {
            var model = new CrearEmpresaClienteContratosViewModel
            {
                EmpresaId = id
            };
            // If the client lookup fails, the action answers 500 with the message instead of
            // rendering a form with an empty client dropdown.
            var transaction = _empresaclienteContratosBl.ConsultarClientePorEmpresa<SelectListItem>(id);
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaClientes = transaction.Result;
            model.ListaTipoContrato = ListaTipoContrato;
            ViewBag.Id = id;
            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_CLIENTE_CONTRATOS_CREAR")]
        public ActionResult Crear(CrearEmpresaClienteContratosViewModel model)
        {            
            // An invalid model skips the upload and save and falls through to the redisplay code
            // below.
            if (!ModelState.IsValid)
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            else
            {
                // Only PDF files within the one-megabyte limit are accepted, and a rejection's
                // message becomes a model error.
                var archivoTransaction = Archivo.CargarArchivo(model.Documento,
                                           new List<Archivo.TipoArchivoPermitido>() { Archivo.TipoArchivoPermitido.Pdf }, (int)Archivo.PesoPermitido.UnaMegaByte);
                
                if (archivoTransaction.State == TransactionState.Failed)
                    ModelState.AddModelError("Error", archivoTransaction.Message);
                else
                {
                    // The loaded file is attached to the model before Crear so the business layer
                    // receives it with the contract data.
                    model.DocumentoModel = archivoTransaction.Result;                
                    Transaction transaction = _empresaclienteContratosBl.Crear(model);                
                    // Success redirects to the listing for the same company, and any failure falls
                    // through to redisplay the form.
                    if (transaction.State == TransactionState.Success)
                        return RedirectToAction("Listar", "EmpresaClienteContratos", new { Area = "Gestion", id = model.EmpresaId });
                    ModelState.AddModelError("Error", transaction.Message);
                }
            }            
            // All failure paths meet here to rebuild the dropdown lists before the form is shown
            // again.
            var clientesTransaction = _empresaclienteContratosBl.ConsultarClientePorEmpresa<SelectListItem>(model.EmpresaId);
            if (clientesTransaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(500, clientesTransaction.Message);
            model.ListaClientes = clientesTransaction.Result;
            model.ListaTipoContrato = ListaTipoContrato;
            ViewBag.Id = model.EmpresaId;
            return View(model);
        }

        [HasPermission("GES-EMPRESA_CLIENTE_CONTRATOS_DONWLOADFILE")]
        public ActionResult DownloadFile(long id)
        {
            var transaction = _empresaclienteContratosBl.ConsultarDocumento<ArchivoModel>(id);
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(500, transaction.Message);
            // The as cast gives null for any result that isn't an ArchivoModel, and the next check
            // turns that into 404, as it does for missing file content.
            var model = (transaction.Result as ArchivoModel);
            if (model == null || model.FileContent == null)
                return HttpNotFound();
            return File(model.FileContent, model.FileContentType, model.FileName);
        }

    }
}
