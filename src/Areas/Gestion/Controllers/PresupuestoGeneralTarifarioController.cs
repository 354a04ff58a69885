/*
 * Maintains budget groups and items: grid listing, create, edit and delete for each, all delegated
 * to one PresupuestoGeneralTarifarioBL. Grid endpoints answer with ResponseDT, and form and delete
 * posts answer with ResponseP whose state is true only for an Ok transaction. Item forms need the
 * list of groups, so the item create and edit pages call ListarOpcionesGrupos before rendering,
 * and ListarOpcionesGrupo returns the same list as JSON.
 */
using PPE.Utils;
using System.Web;
using System.Web.Mvc;
using BL.Gestion;
using SelraVia.Areas.Gestion.Models;

namespace SelraVia.Areas.Gestion.Controllers
{
    /// <summary>
    /// Class-level attributes apply to every action below, on top of each action's own
    /// HasPermission code.
    /// </summary>
    [AuthorizeP, Authorize]
    public class PresupuestoGeneralTarifarioController : Controller
    {
        /// <summary>
        /// Built once per controller instance; with MVC's default factory that means once per
        /// request.
        /// </summary>
        private PresupuestoGeneralTarifarioBL _presupuestoGeneraTarifariolBl;

        public PresupuestoGeneralTarifarioController()
        {
            _presupuestoGeneraTarifariolBl = new PresupuestoGeneralTarifarioBL();
        }

        [HasPermission("GES-PRESUPUESTO_GENERAL_MENU")]
        public ActionResult Menu()
        {
            return View();
        }

        #region "Grupo"
        [HttpPost, HasPermission("GES-PRESUPUESTO_GENERAL_GRUPO_LISTAR")]
        public ActionResult ListarGrupo(RequestDT request)
        {
            // The business layer maps its rows onto ListarGrupoPresupuestoGeneralViewModel and
            // returns one page plus RecordsTotal.
            Transaction trans = _presupuestoGeneraTarifariolBl.ListarGrupos<ListarGrupoPresupuestoGeneralViewModel>(request);
            // error is set before the state check, so it carries the message whatever the outcome.
            ResponseDT response = new ResponseDT {
                error = trans.Message
            };
            if(trans.State == TransactionState.Error) {
                // On error only the message is sent; recordsTotal and data keep their defaults.
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            response.recordsTotal = trans.RecordsTotal;
            response.data = trans.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-PRESUPUESTO_GENERAL_GRUPO_CREAR")]
        public ActionResult CrearGrupo()
        {
            return PartialView();
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-PRESUPUESTO_GENERAL_GRUPO_CREAR")]
        public ActionResult CrearGrupo(CrearGrupoPresupuestoGeneralViewModel model)
        {
            ResponseP response = new ResponseP();
            // Invalid input never reaches the business layer, and state is left unset.
            if (!ModelState.IsValid) {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else {
                // The model type is passed both as type argument and as value.
                Transaction trans = _presupuestoGeneraTarifariolBl.CrearGrupo<CrearGrupoPresupuestoGeneralViewModel>(model);
                response.state = (trans.State == TransactionState.Ok);
                response.message = trans.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-PRESUPUESTO_GENERAL_GRUPO_EDITAR")]
        public ActionResult EditarGrupo(long id)
        {
            // Unlike EditarItem, a failed lookup does not end the request: an empty model is
            // rendered and the message is added to ModelState under the "Error" key.
            Transaction trans = _presupuestoGeneraTarifariolBl.ConsultarGrupo<EditarGrupoPresupuestoGeneralViewModel>(id);
            EditarGrupoPresupuestoGeneralViewModel model = new EditarGrupoPresupuestoGeneralViewModel();
            if(trans.State == TransactionState.Ok) {
                model = trans.Result;
            }
            else {
                ModelState.AddModelError("Error", trans.Message);
            }
            return PartialView(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-PRESUPUESTO_GENERAL_GRUPO_EDITAR")]
        public ActionResult EditarGrupo(EditarGrupoPresupuestoGeneralViewModel model)
        {
            ResponseP response = new ResponseP();
            if (!ModelState.IsValid) {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else {
                Transaction trans = _presupuestoGeneraTarifariolBl.EditarGrupo(model);
                response.state = (trans.State == TransactionState.Ok);
                response.message = trans.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost, HasPermission("GES-PRESUPUESTO_GENERAL_GRUPO_ELIMINAR")]
        public ActionResult EliminarGrupo(long id)
        {
            ResponseP response = new ResponseP();
            // Deletion takes only the id; state reports whether the business layer returned Ok.
            Transaction trans = _presupuestoGeneraTarifariolBl.EliminarGrupo(id);
            response.state = (trans.State == TransactionState.Ok);
            response.message = trans.Message;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarOpcionesGrupo()
        {
            // Group options as SelectListItem data; this action carries no HasPermission code of
            // its own.
            Transaction trans = _presupuestoGeneraTarifariolBl.ListarOpcionesGrupos<SelectListItem>();
            ResponseP response = new ResponseP {
                message = trans.Message,
                state = (trans.State == TransactionState.Ok),
                data = trans.Result,
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region "Item"
        [HttpPost, HasPermission("GES-PRESUPUESTO_GENERAL_ITEM_LISTAR")]
        public ActionResult ListarItem(RequestDT request)
        {
            // Item grid: rows come back as ListarItemPresupuestoGeneralViewModel with RecordsTotal
            // for the whole set.
            Transaction trans = _presupuestoGeneraTarifariolBl.ListarItems<ListarItemPresupuestoGeneralViewModel>(request);
            ResponseDT response = new ResponseDT
            {
                error = trans.Message
            };
            if (trans.State == TransactionState.Error)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            response.recordsTotal = trans.RecordsTotal;
            response.data = trans.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-PRESUPUESTO_GENERAL_ITEM_CREAR")]
        public ActionResult CrearItem()
        {
            // The create form cannot be built without groups, so a failure to load them answers
            // 500.
            Transaction trans = _presupuestoGeneraTarifariolBl.ListarOpcionesGrupos<SelectListItem>();
            if(trans.State == TransactionState.Error) {
                return new HttpStatusCodeResult(500, trans.Message);
            }
            CrearItemPresupuestoGeneralViewModel model = new CrearItemPresupuestoGeneralViewModel {
                ListaGrupos = trans.Result
            };
            return PartialView(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-PRESUPUESTO_GENERAL_ITEM_CREAR")]
        public ActionResult CrearItem(CrearItemPresupuestoGeneralViewModel model)
        {
            ResponseP response = new ResponseP();
            if (!ModelState.IsValid) {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else {
                Transaction trans = _presupuestoGeneraTarifariolBl.CrearItem(model);
                response.state = (trans.State == TransactionState.Ok);
                response.message = trans.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-PRESUPUESTO_GENERAL_ITEM_EDITAR")]
        public ActionResult EditarItem(long id)
        {
            // Two lookups in order, the item and then the group options, reusing trans; a failure
            // in either stops with 500 before any view is rendered.
            Transaction trans = _presupuestoGeneraTarifariolBl.ConsultarItem<EditarItemPresupuestoGeneralViewModel>(id);
            if(trans.State == TransactionState.Error) {
                return new HttpStatusCodeResult(500, trans.Message);
            }
            EditarItemPresupuestoGeneralViewModel model = trans.Result as EditarItemPresupuestoGeneralViewModel;
            trans = _presupuestoGeneraTarifariolBl.ListarOpcionesGrupos<SelectListItem>();
            if (trans.State == TransactionState.Error) {
                return new HttpStatusCodeResult(500, trans.Message);
            }
            // The options are assigned after the item is loaded, overwriting ListaGrupos on the
            // loaded model.
            model.ListaGrupos = trans.Result;
            return PartialView(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-PRESUPUESTO_GENERAL_ITEM_EDITAR")]
        public ActionResult EditarItem(EditarItemPresupuestoGeneralViewModel model)
        {
            ResponseP response = new ResponseP();
            // Invalid input never reaches the business layer, and state is left unset.
            if (!ModelState.IsValid) {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else {
                Transaction trans = _presupuestoGeneraTarifariolBl.EditarItem(model);
                response.state = (trans.State == TransactionState.Ok);
                response.message = trans.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost, HasPermission("GES-PRESUPUESTO_GENERAL_ITEM_ELIMINAR")]
        public ActionResult EliminarItem(long id)
        {
            ResponseP response = new ResponseP();
            // Deletion takes only the item id; no ModelState check applies since no form is
            // posted.
            Transaction trans = _presupuestoGeneraTarifariolBl.EliminarItem(id);
            response.state = (trans.State == TransactionState.Ok);
            response.message = trans.Message;
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
