/*
 * Serves the general budget screens: it renders pages and answers AJAX posts by handing each
 * request to a PresupuestoGeneralBL and turning the returned Transaction into JSON or an HTTP
 * status. Grid posts answer with a ResponseDT carrying error, recordsTotal and data, while form
 * and action posts answer with a ResponseP whose state is true only when the transaction state is
 * Ok. Pages that show a stored budget (Parametrizar, Alimentar, AlimentarMetas) answer 500 on a
 * business error and 404 when the loaded record has a zero id. Several actions pair a GET page
 * with a POST handler of the same name.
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
    public class PresupuestoGeneralController : Controller
    {
        /// <summary>
        /// With MVC's default controller factory a controller is built per request, so each request
        /// works with a fresh business-layer object.
        /// </summary>
        private PresupuestoGeneralBL _presupuestoGeneralBl;

        public PresupuestoGeneralController()
        {
            _presupuestoGeneralBl = new PresupuestoGeneralBL();
        }

        [HasPermission("GES-PRESUPUESTO_GENERAL_MENU")]
        public ActionResult Menu()
        {
            return View();
        }

        [HasPermission("GES-PRESUPUESTO_GENERAL_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost, HasPermission("GES-PRESUPUESTO_GENERAL_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            // The business layer maps its rows onto PresupuestoGeneralViewModel and reports
            // RecordsTotal next to the page of results.
            Transaction trans = _presupuestoGeneralBl.Listar<PresupuestoGeneralViewModel>(request);
            // error is filled before the state check, so it carries trans.Message on success as
            // well as on failure.
            ResponseDT response = new ResponseDT
            {
                error = trans.Message
            };
            if (trans.State == TransactionState.Error)
            {
                // On error, recordsTotal and data keep their defaults and only the message reaches
                // the client.
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            response.recordsTotal = trans.RecordsTotal;
            response.data = trans.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-PRESUPUESTO_GENERAL_CREAR")]
        public ActionResult Crear()
        {
            UsuarioBl empresaBl = new UsuarioBl(null);
            // The company list holds only the companies allowed for the signed-in user, whose id
            // is read from Sesion, so a session id must be present.
            Transaction trans = empresaBl.ListarOpcionesEmpresasPermitidas<SelectListItem>(Sesion.GetId().Value);
            if (trans.State == TransactionState.Error)
            {
                // A failed lookup ends the request with 500 and the business message as status
                // description instead of rendering an empty form.
                return new HttpStatusCodeResult(500, trans.Message);
            }
            var model = new CrearPresupuestoGeneralViewModel
            {
                ListarEmpresasPresupuestoGeneral = trans.Result,
            };
            return View(model);
        }
        [HttpPost, HasPermission("GES-PRESUPUESTO_GENERAL_CREAR")]
        public ActionResult Crear(CrearPresupuestoGeneralViewModel model)
        {
            ResponseP response = new ResponseP();
            // On invalid input the business layer is not called and state is not set; the client
            // only gets the fixed message.
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                Transaction trans = _presupuestoGeneralBl.Crear(model);
                response.message = trans.Message;
                response.state = (trans.State == TransactionState.Ok);
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ExistePresupuestoPorAnio(int anio, int? EmpresaId)
        {
            // EmpresaId may be null, and the year and company are passed through unchanged; this
            // action carries no HasPermission code of its own.
            Transaction trans = _presupuestoGeneralBl.ExistePresupuestoPorAnio(anio, EmpresaId);
            ResponseP response = new ResponseP
            {
                message = trans.Message,
                data = trans.Result,
                state = (trans.State == TransactionState.Ok)
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-PRESUPUESTO_GENERAL_CREAR")]
        public ActionResult Parametrizar(long id)
        {
            // Loads the budget shaped as the parameterization model.
            Transaction trans = _presupuestoGeneralBl.Consultar<ParametrizarPresupuestoGeneralViewModel>(id);
            if (trans.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, trans.Message);
            }
            ParametrizarPresupuestoGeneralViewModel model = trans.Result as ParametrizarPresupuestoGeneralViewModel;
            // A lookup in Ok state can still yield an empty model, so a zero PresupuestoGeneralId
            // is treated as not found and answered with 404.
            if(model.PresupuestoGeneralId == 0)
            {
                return new HttpStatusCodeResult(404);
            }
            return View(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-PRESUPUESTO_GENERAL_PARAMETRIZAR")]
        public ActionResult Parametrizar(ParametrizarPresupuestoGeneralViewModel model)
        {
            Transaction trans = _presupuestoGeneralBl.Parametrizar(model);
            ResponseP response = new ResponseP
            {
                message = trans.Message,
                state = (trans.State == TransactionState.Ok)
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-PRESUPUESTO_GENERAL_ADICIONAR_ITEM")]
        public ActionResult AdicionarItem()
        {
            // Only the partial form is returned; the entered data is sent to the POST overload of
            // the same name.
            return PartialView();
        }

        [HasPermission("GES-PRESUPUESTO_GENERAL_ELIMINAR")]
        [HttpPost]
        public ActionResult EliminarItem(long id, long itemId)
        {
            // Both the budget id and the item id are passed through unchanged; the response
            // reports only message and state.
            Transaction trans = _presupuestoGeneralBl.EliminarItem(id, itemId);
            ResponseP response = new ResponseP
            {
                message = trans.Message,
                state = (trans.State == TransactionState.Ok)
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-PRESUPUESTO_GENERAL_ADICIONAR")]
        public ActionResult AdicionarItem(AdicionarItemPresupuestoGeneralViewModel model)
        {
            Transaction trans = _presupuestoGeneralBl.AdicionarItem(model);
            ResponseP response = new ResponseP
            {
                message = trans.Message,
                state = (trans.State == TransactionState.Ok)
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost, HasPermission("GES-PRESUPUESTO_GENERAL_ITEM_LISTAR")]
        public ActionResult ListarItems(long id)
        {
            // The three type arguments tell the business layer which view-model types to fill at
            // each level (group, Item, PorcentajeEU), so data comes back as a nested structure.
            Transaction trans = _presupuestoGeneralBl.ListarItems<GrupoPresupuestoGeneralViewModel, GrupoPresupuestoGeneralViewModel.Item, GrupoPresupuestoGeneralViewModel.PorcentajeEU>(id);
            ResponseP response = new ResponseP
            {
                message = trans.Message,
                data = trans.Result,
                state = (trans.State == TransactionState.Ok)
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        [HttpPost, HasPermission("GES-PRESUPUESTO_GENERAL_EMPRESA_LISTAR")]
        public ActionResult ListaEmpresas()
        {
            // Same pattern with two levels: companies and their UnidadNegocio entries.
            Transaction trans = _presupuestoGeneralBl.ListarEmpresas<EmpresasPresupuestoGeneralViewModel, EmpresasPresupuestoGeneralViewModel.UnidadNegocio>();
            ResponseP response = new ResponseP
            {
                message = trans.Message,
                data = trans.Result,
                state = (trans.State == TransactionState.Ok)
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-PRESUPUESTO_GENERAL_CREAR")]
        public ActionResult Alimentar(long id)
        {
            // Alimentar and AlimentarMetas load the same model with the same checks; View() picks
            // the view by action name, so they differ only in the page rendered.
            Transaction trans = _presupuestoGeneralBl.Consultar<AlimentarPresupuestoGeneralViewModel>(id);
            if (trans.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, trans.Message);
            }
            AlimentarPresupuestoGeneralViewModel model = trans.Result as AlimentarPresupuestoGeneralViewModel;
            // A zero id from an Ok lookup means no budget was found, hence 404.
            if (model.PresupuestoGeneralId == 0)
            {
                return new HttpStatusCodeResult(404);
            }
            return View(model);
        }
        [HasPermission("GES-PRESUPUESTO_GENERAL_CREAR")]
        public ActionResult AlimentarMetas(long id)
        {
            Transaction trans = _presupuestoGeneralBl.Consultar<AlimentarPresupuestoGeneralViewModel>(id);
            if (trans.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, trans.Message);
            }
            AlimentarPresupuestoGeneralViewModel model = trans.Result as AlimentarPresupuestoGeneralViewModel;
            if (model.PresupuestoGeneralId == 0)
            {
                return new HttpStatusCodeResult(404);
            }
            return View(model);
        }

        [HttpPost]
        [HasPermission("GES-PRESUPUESTO_GENERAL_ITEM_LISTAR")]
        public ActionResult ListarAlimentacionItems(long id)
        {
            // Data for the feeding grid, built from group, Item and DetalleMes types.
            Transaction trans = _presupuestoGeneralBl.ListarAlimentacionItems<GrupoAlimentarPresupuestoGeneralViewModel, GrupoAlimentarPresupuestoGeneralViewModel.Item, GrupoAlimentarPresupuestoGeneralViewModel.DetalleMes>(id);
            ResponseP response = new ResponseP
            {
                message = trans.Message,
                data = trans.Result,
                state = (trans.State == TransactionState.Ok)
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("GES-PRESUPUESTO_GENERAL_ITEM_LISTAR")]
        public ActionResult ListarAlimentacionItemsMetas(long id)
        {
            // Same shapes as ListarAlimentacionItems, read through the business layer's Metas
            // counterpart.
            Transaction trans = _presupuestoGeneralBl.ListarAlimentacionItemsMetas<GrupoAlimentarPresupuestoGeneralViewModel, GrupoAlimentarPresupuestoGeneralViewModel.Item, GrupoAlimentarPresupuestoGeneralViewModel.DetalleMes>(id);
            ResponseP response = new ResponseP
            {
                message = trans.Message,
                data = trans.Result,
                state = (trans.State == TransactionState.Ok)
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost, HasPermission("GES-PRESUPUESTO_GENERAL_CREAR")]
        public ActionResult Alimentar(ActualizarAlimentarPresupuestoGeneralViewModel model)
        {
            // The posted model goes straight to the business layer; no ModelState check is made
            // here.
            Transaction trans = _presupuestoGeneralBl.Alimentar(model);
            ResponseP response = new ResponseP
            {
                message = trans.Message,
                state = (trans.State == TransactionState.Ok)
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        [HttpPost, HasPermission("GES-PRESUPUESTO_GENERAL_CREAR")]
        public ActionResult AlimentarMetas(ActualizarAlimentarPresupuestoGeneralViewModel model)
        {
            // Posts from the AlimentarMetas page go to the business layer's AlimentarMetas.
            Transaction trans = _presupuestoGeneralBl.AlimentarMetas(model);
            ResponseP response = new ResponseP
            {
                message = trans.Message,
                state = (trans.State == TransactionState.Ok)
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost, HasPermission("GES-PRESUPUESTO_GENERAL_CREAR")]
        public ActionResult ActualizarItem(ActualizarItemGeneralViewModel model)
        {
            // The action name differs from the business call: ActualizarItem posts are handled by
            // ActualizarValorItems.
            Transaction trans = _presupuestoGeneralBl.ActualizarValorItems(model);
            ResponseP response = new ResponseP
            {
                message = trans.Message,
                state = (trans.State == TransactionState.Ok)
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

    }
}
