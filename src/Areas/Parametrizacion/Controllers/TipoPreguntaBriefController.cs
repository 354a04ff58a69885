/*
 * Serves the TipoPreguntaBrief list, create and edit screens, each action requiring its own
 * HasPermission code besides the class-level authorization. GET actions render the list view or
 * the partial create and edit forms, and POST actions pass the grid request or the bound form to
 * TipoPreguntaBriefBl. Replies from POST actions are JSON: a grid payload for the list, and a
 * state flag with a message for create and edit.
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
    public class TipoPreguntaBriefController : Controller
    {
        /// <summary>
        /// Created in the constructor with the session model, so all actions of this instance share
        /// one business object.
        /// </summary>
        private TipoPreguntaBriefBl _TipoPreguntaBriefBl;

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public TipoPreguntaBriefController()
        {
            _TipoPreguntaBriefBl = new TipoPreguntaBriefBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-TIPO_PREGUNTA_BRIEF_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost, HasPermission("PAR-TIPO_PREGUNTA_BRIEF_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            // Rows come back mapped to TipoPreguntaBriefViewModel, one page of them with the total
            // count.
            var transaction = _TipoPreguntaBriefBl.Listar<TipoPreguntaBriefViewModel>(request);
            // error gets the message before the state is checked, so successful replies carry it
            // as well.
            var response = new ResponseDT() { error = transaction.Message };

            // On error the grid still gets JSON, with the message and no rows or count.
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-TIPO_PREGUNTA_BRIEF_CREAR")]
        public ActionResult Crear()
        {
            // The create form is given a new, empty view model.
            CrearTipoPreguntaBriefViewModel viewModel = new CrearTipoPreguntaBriefViewModel();
            return PartialView(viewModel);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_PREGUNTA_BRIEF_CREAR")]
        public ActionResult Crear(CrearTipoPreguntaBriefViewModel model)
        {
            var response = new ResponseP();

            // Invalid input never reaches the business layer; the reply holds only the fixed
            // message and the initial state.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // The bound model is passed as posted, and the outcome is reported through the
                // transaction state and message.
                var transaction = _TipoPreguntaBriefBl.Crear(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-TIPO_PREGUNTA_BRIEF_EDITAR")]
        public ActionResult Editar(long id)
        {
            // The record is loaded by id straight into the edit view model type.
            var transaction = _TipoPreguntaBriefBl.Consultar<EditarTipoPreguntaBriefViewModel>(id);

            // A failed lookup ends the request with HTTP 500 and the business message as status
            // description.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            // as gives null when Result is not an EditarTipoPreguntaBriefViewModel.
            EditarTipoPreguntaBriefViewModel viewModel = transaction.Result as EditarTipoPreguntaBriefViewModel;

            return PartialView(viewModel);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_PREGUNTA_BRIEF_EDITAR")]
        public ActionResult Editar(EditarTipoPreguntaBriefViewModel model)
        {
            var response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // Same flow as Crear, with the edit model sent to Editar instead.
                var transaction = _TipoPreguntaBriefBl.Editar(model);
                // state is true only for TransactionState.Ok.
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
