/*
 * Serves the cargo pages: a list page with its JSON table feed, plus create and edit forms
 * returned as partial views. Both forms get their role dropdown from RolBl, and a failing lookup
 * answers HTTP 500 with the business message. Posts are checked for the anti-forgery token and
 * ModelState, passed to CargoBl, and answered with ResponseP state and message.
 */
using BL.Gestion;
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Controllers;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    [System.Web.Mvc.Authorize]
    [AuthorizeP]
    public class CargoController : Controller
    {
        /// <summary>
        /// Business-layer object for cargo records, created once in the constructor and shared by
        /// all actions.
        /// </summary>
        private CargoBl _CargoBl;
        public CargoController()
        {
            _CargoBl = new CargoBl();
        }

        #region CARGO

        #region LISTAR
        /// <summary>
        /// Renders the list shell and sets ViewBag values marking CARGO as the active Gestion
        /// sub-navbar item; no data is loaded here.
        /// </summary>
        [HasPermission("GES-CARGO_LISTAR")]
        public ActionResult Listar()
        {
            ViewBag.SubNavbarGestion = true;
            ViewBag.SubNavbarGestionItemActive = "CARGO";
            return View();
        }

        [HasPermission("GES-CARGO_LISTAR")]
        [HttpPost]
        public ActionResult Listar(RequestDT request)
        {
            // Unlike the brief listing, no route id scopes this query; only the bound RequestDT is
            // passed to CargoBl.
            var transaction = _CargoBl.Listar<CargoViewModel>(request);

            var response = new ResponseDT()
            {
                error = transaction.Message
            };

            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region CREAR
        /// <summary>
        /// Returns a partial create form whose role dropdown comes from RolBl.ListarOpciones; a
        /// failed lookup answers HTTP 500.
        /// </summary>
        [HasPermission("GES-CARGO_CREAR")]
        public ActionResult Crear()
        {
            var rolBl = new RolBl();

            var transaction = rolBl.ListarOpciones<SelectListItem>();

            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);

            var model = new CrearCargoViewModel
            {
                ListaRoles = transaction.Result
            };

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-CARGO_CREAR")]
        public ActionResult Crear(CrearCargoViewModel model)
        {
            var response = new ResponseP();

            // Invalid forms stop here with a fixed message; valid ones go to CargoBl.Crear, and
            // success means TransactionState.Ok.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _CargoBl.Crear(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region EDITAR
        [HasPermission("GES-CARGO_EDITAR")]
        public ActionResult Editar(long id)
        {
            // Loads the cargo first and then the role options; the shared variable means the
            // loaded model must be kept before the second call.
            var transaction = _CargoBl.Consultar<EditarCargoViewModel>(id);

            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);

            var model = transaction.Result;

            var rolBl = new RolBl();
            transaction = rolBl.ListarOpciones<SelectListItem>();

            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);

            // The role list is attached after loading, so the partial shows the options alongside
            // the stored values.
            model.ListaRoles = transaction.Result;
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-CARGO_EDITAR")]
        public ActionResult Editar(EditarCargoViewModel model)
        {
            var response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // Same pattern as Crear: only Ok counts as success, and CargoBl's message always
                // goes back to the client.
                var t = _CargoBl.Editar(model);
                response.state = t.State == TransactionState.Ok;
                response.message = t.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);

        }
        #endregion
        #endregion
    }
}
