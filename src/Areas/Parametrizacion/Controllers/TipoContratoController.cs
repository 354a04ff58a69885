/*
 * Serves the TipoContrato list, create and edit screens, with a separate HasPermission code on
 * each action. GET actions return the list view or partial views for the forms, and POST actions
 * pass grid requests or bound forms to TipoContratoBl and reply with JSON. The create and edit GET
 * actions also load an option list from PaisBl, and either lookup failing ends the request with
 * HTTP 500.
 */
using BL.Parametrizacion;
using SelraVia.Areas.Parametrizacion.Models;
using PPE.Utils;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class TipoContratoController : Controller
    {   
        /// <summary>
        /// Built once per controller instance from the session model, so every action of that
        /// instance goes through the same business object.
        /// </summary>
        private TipoContratoBl _tipoContratoBl;

        public TipoContratoController()
        {
            _tipoContratoBl = new TipoContratoBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-TIPO_CONTRATO_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }
        
        [HttpPost, HasPermission("PAR-TIPO_CONTRATO_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            // The grid request is passed to the business layer unchanged, which returns one page
            // of rows in Result plus the total count.
            var transaction = _tipoContratoBl.Listar<TIpoContratoViewModel>(request);
            // error is filled before the state check, so even a successful reply carries whatever
            // message the business layer returned.
            var response = new ResponseDT() { error = transaction.Message };

            // A failure still answers with JSON, holding the message but no data or count, so the
            // grid can show the error text.
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        
        [HasPermission("PAR-TIPO_CONTRATO_CREAR")]
        public ActionResult Crear()
        {
            PaisBl tempPais = new PaisBl();
            // The option list is fetched before the view model is built, so a failed lookup never
            // reaches the view.
            var transactionPais = tempPais.ListarOpciones<SelectListItem>();

            if (transactionPais.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transactionPais.Message);

            CrearTipoContratoViewModel viewModel = new CrearTipoContratoViewModel();

            viewModel.ListaPaises = transactionPais.Result;

            return PartialView(viewModel);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_CONTRATO_CREAR")]
        public ActionResult Crear(CrearTipoContratoViewModel model)
        {
            var response = new ResponseP();

            // With invalid input the business layer is not called, and the reply keeps the state
            // ResponseP starts with.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _tipoContratoBl.Crear(model);
                // state is true only for TransactionState.Ok, and the message is passed through in
                // both cases.
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-TIPO_CONTRATO_EDITAR")]
        public ActionResult Editar(long id)
        {

            var transaction = _tipoContratoBl.Consultar<EditarTipoContratoViewModel>(id);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            // The view model must be taken from Result here, because transaction is reused below
            // and its Result is then replaced by the option list.
            EditarTipoContratoViewModel viewModel = transaction.Result as EditarTipoContratoViewModel;

            PaisBl tempPais = new PaisBl();
            transaction = tempPais.ListarOpciones<SelectListItem>();

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            // Options are attached after the record is loaded, so the edit form gets the stored
            // values and the choices together.
            viewModel.ListaPaises = transaction.Result;

            return PartialView(viewModel);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_CONTRATO_EDITAR")]
        public ActionResult Editar(EditarTipoContratoViewModel model)
        {
            var response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // Same flow as Crear: the bound model goes to the business layer only after
                // validation passes.
                var transaction = _tipoContratoBl.Editar(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
