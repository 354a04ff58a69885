/*
 * Manages approval hierarchies, grouped by an approval-hierarchy type id: a menu, a paged list,
 * create and edit forms, a partial for building groups, and a state toggle. The business object is
 * created with the current session model, so its calls run under that session. GET pages gather
 * dropdown lists from several business objects and return HTTP 500 on the first failed lookup.
 * Form posts and ListarGrupos answer with a ResponseP JSON whose state is true only when the
 * transaction is Ok. Editar returns the hierarchy itself, while ListarGrupos returns its groups
 * and their users as a separate JSON call.
 */
using System.Web;
using System.Web.Mvc;
using BL.General;
using BL.Gestion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP, Authorize]
    public class JerarquiaAprobacionController : Controller
    {
        /// <summary>
        /// Set only in the constructor in this class, with the session taken at that moment.
        /// </summary>
        private JerarquiaAprobacionBl _jerarquiaAprobacionBl;

        public JerarquiaAprobacionController()
        {
            // The session model is read when the controller is built, so the business object holds
            // that request's session.
            _jerarquiaAprobacionBl = new JerarquiaAprobacionBl(Sesion.GetSesionModel());
        }

        [HasPermission("GES-JERARQUIAS_MENU")]
        public ActionResult Menu()
        {
            return View();
        }

        [HasPermission("GES-JERARQUIAS_LISTAR")]
        public ActionResult Listar(long id)
        {
            // The route id is the hierarchy type; the list page keeps it to send back as
            // jerarquiaAprobacionTipoId.
            var model = new JerarquiaAprobacionListarViewModel {JerarquiaAprobacionTipoId = id};
            return View(model);
        }

        [HttpPost, HasPermission("GES-JERARQUIAS_LISTAR")]
        public ActionResult Listar(long jerarquiaAprobacionTipoId, RequestDT request)
        {
            // The request comes first and the type id second, the reverse of this action's
            // parameter order.
            var transaccion = _jerarquiaAprobacionBl.Listar<JerarquiaAprobacionViewModel>(request, jerarquiaAprobacionTipoId);

            var response = new ResponseDT {error = transaccion.Message};
            // Unlike the other list feeds, an error here returns HTTP 500 instead of JSON with
            // error filled in.
            if (transaccion.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaccion.Message);

            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-JERARQUIAS_CREAR")]
        public ActionResult Crear(long id)
        {
            // The type id is set first; the three option lists below are added in order, and any
            // failure abandons the page.
            var model = new CrearJerarquiaAprobacionViewModel { JerarquiaAprobacionTipoId = id };

            var empresaBl = new EmpresaBl();
            // transaccion is reused for all three lookups, so each ListarOpciones call must return
            // the same transaction type for this to compile.
            var transaccion = empresaBl.ListarOpcionesPorEstadoActivo<SelectListItem>();
            if (transaccion.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaccion.Message);
            
            model.ListaEmpresas = transaccion.Result;

            var clienteBl = new ClienteBl();
            transaccion = clienteBl.ListarOpciones<SelectListItem>();
            if (transaccion.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaccion.Message);

            model.ListaClientes = transaccion.Result;

            var empresaCentroCostoBl = new EmpresaCentroCostoBl();
            transaccion = empresaCentroCostoBl.ListarOpciones<SelectListItem>();
            if (transaccion.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaccion.Message);

            model.ListaCentrosCosto = transaccion.Result;

            return View(model);
        }

        public ActionResult CrearGrupo(long id)
        {
            // Builds the group form as a partial view, with the user options and the profitability
            // positions.
            var model = new JerarquiaAprobacionGrupoCrearViewModel { JerarquiaAprobacionTipoId = id };

            var usuarioBl = new UsuarioBl();
            var transaccion = usuarioBl.ListarOpciones<SelectListItem>();
            if (transaccion.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaccion.Message);

            model.ListaUsuarios = transaccion.Result;
            // The positions come from a static list on GestionCustom rather than a business call,
            // so this step has no error branch.
            model.ListaPosicionesRentabilidad = GestionCustom.ListaPosicionesRentabilidad;

            return PartialView(model);
        }

        [HttpPost, HasPermission("GES-JERARQUIAS_CREAR")]
        public ActionResult Crear(CrearJerarquiaAprobacionViewModel model)
        {
            var response = new ResponseP();

            // With an invalid model, state keeps its default of false and only the fixed message
            // is sent.
            if (!ModelState.IsValid)
            {
                response.message = "Debe diligenciar el formulario correctamente.";
            }
            else
            {
                // The whole model, including its option lists as bound from the post, is passed to
                // Crear.
                var transaccion = _jerarquiaAprobacionBl.Crear(model);
                response.state = transaccion.State == TransactionState.Ok;
                response.message = transaccion.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        public ActionResult ListarGrupoUsuarios()
        {
            return PartialView();
        }

        [HasPermission("GES-JERARQUIAS_EDITAR")]
        public ActionResult Editar(long id)
        {
            var transaccion = _jerarquiaAprobacionBl.Consultar<EditarJerarquiaAprobacionViewModel>(id);
            if (transaccion.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaccion.Message);

            // dynamic passes the result to View without a cast to
            // EditarJerarquiaAprobacionViewModel.
            dynamic model = transaccion.Result;
           
            return View(model);
        }

        [HttpPost, HasPermission("GES-JERARQUIAS_EDITAR")]
        public ActionResult ListarGrupos(long jerarquiaAprobacionId)
        {
            var response = new ResponseP();
            // The type arguments are the group row and its nested user row, which return groups
            // with their users in one result.
            var transaccion = _jerarquiaAprobacionBl.ListarGrupos<EditarJerarquiaAprobacionGrupoViewModel, EditarJerarquiaAprobacionGrupoViewModel.EditarJerarquiaAprobacionGrupoUsuarioViewModel>(jerarquiaAprobacionId);
            // Only state and data are set, so a failure reaches the client as state false with no
            // message.
            response.state = transaccion.State == TransactionState.Ok;
            response.data = transaccion.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost, HasPermission("GES-JERARQUIAS_EDITAR")]
        public ActionResult Editar(EditarJerarquiaAprobacionViewModel model)
        {
            var response = new ResponseP();

            if (!ModelState.IsValid)
            {
                response.message = "Debe diligenciar el formulario correctamente.";
            }
            else
            {
                // Runs only when the model is valid; otherwise state stays false and the fixed
                // message is returned.
                var transaccion = _jerarquiaAprobacionBl.Editar(model);
                response.state = transaccion.State == TransactionState.Ok;
                response.message = transaccion.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost, HasPermission("GES-JERARQUIAS_EDITAR")]
        public ActionResult CambiarEstado(CambiarEstadoClienteViewModel model)
        {
            // The posted model goes straight to the business object, with no ModelState check.
            var transaccion = _jerarquiaAprobacionBl.CambiarEstado(model);

            var response = new ResponseP { state = transaccion.State == TransactionState.Ok, message = transaccion.Message };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
