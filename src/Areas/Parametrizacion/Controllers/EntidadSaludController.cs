/*
 * Serves the health-entity maintenance screens: a list page whose rows are fetched by a POST, and
 * create and edit forms returned as partial views. Every action uses the business object built in
 * the constructor, except the country dropdown, which comes from a new PaisBl on each call. GET
 * actions that load data answer 500 with the business message when a load fails. POST actions
 * always answer JSON, so the caller reads success from the response body rather than from the HTTP
 * status.
 */
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class EntidadSaludController : Controller
    {
        private EntidadSaludBl _entidadSaludBl;

        public EntidadSaludController()
        {
            // Built from the current session model when the controller is constructed, so every
            // action on this instance works with that same session snapshot.
            _entidadSaludBl = new EntidadSaludBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-ENTIDAD_SALUD_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost, HasPermission("PAR-ENTIDAD_SALUD_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            Transaction Transaction = _entidadSaludBl.Listar<EntidadSaludViewModel>(request);
            // The business message is copied into error before the state is checked, so a
            // successful response still carries whatever message the transaction had.
            var response = new ResponseDT { error = Transaction.Message };
            // On failure only error is filled; recordsTotal and data stay unset.
            if (Transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = Transaction.RecordsTotal;
            response.data = Transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-ENTIDAD_SALUD_CREAR")]
        public ActionResult Crear()
        {
            var paisBl = new BL.Parametrizacion.PaisBl();
            var transaction = paisBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);
            var model = new CrearEntidadSaludViewModel
            {
                ListaPaises = transaction.Result
            };
            return PartialView(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("PAR-ENTIDAD_SALUD_CREAR")]
        public ActionResult Crear(CrearEntidadSaludViewModel model)
        {
            var response = new ResponseP();
            // Invalid input never reaches the business layer: the reply carries only the generic
            // message, and state is not assigned.
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            var transaction = _entidadSaludBl.Crear(model);
            response.state = transaction.State == TransactionState.Ok;
            response.message = transaction.Message;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-ENTIDAD_SALUD_EDITAR")]
        public ActionResult Editar(long id)
        {
            var transaction = _entidadSaludBl.Consultar<EditarEntidadSaludViewModel>(id);
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);
            var model = transaction.Result as EditarEntidadSaludViewModel;

            var paisBl = new BL.Parametrizacion.PaisBl();
            // The transaction variable is reused for the country list, so the entity result must
            // already be held in model at this point.
            transaction = paisBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);

            model.ListaPaises = transaction.Result;
            return PartialView(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("PAR-ENTIDAD_SALUD_EDITAR")]
        public ActionResult Editar(EditarEntidadSaludViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            var transaction = _entidadSaludBl.Editar(model);
            response.state = transaction.State == TransactionState.Ok;
            response.message = transaction.Message;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

    }
}
