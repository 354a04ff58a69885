/*
 * Serves user management: a menu and list page, JSON listings for grids, and create and edit forms
 * returned as partial views whose submissions come back as JSON. The constructor builds one
 * UsuarioBl from the current session model, and most actions go through it. The create form
 * instead builds its own UsuarioBl without arguments, and both forms load role options from a
 * RolBl. Form GETs build their view model step by step and stop with an HTTP 500 carrying the
 * transaction message at the first failed lookup. List POSTs copy RecordsTotal and Result only
 * when the transaction is not Bad.
 */
using BL.Gestion;
using BL.Parametrizacion;
using SelraVia.Areas.Gestion.Models;
using PPE.Utils;
using System.Web.Mvc;
using SelraVia.Helpers;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class UsuarioController : Controller
    {
        /// <summary>
        /// Built from the session model read when this controller is constructed, so every call
        /// through it uses that session.
        /// </summary>
        private UsuarioBl _usuarioBl;

        public UsuarioController()
        {
            _usuarioBl = new UsuarioBl(Sesion.GetSesionModel());
        }

        [HasPermission("GES-USUARIO_MENU")]
        public ActionResult Menu()
        {
            ViewBag.SubNavbarGestion = true;
            ViewBag.SubNavbarGestionItemActive = "USUARIO";
            return View();
        }


        [HasPermission("GES-USUARIO_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        [HasPermission("GES-USUARIO_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            Transaction transaction = _usuarioBl.Listar<UsuarioViewModel>(request);
            // Same shape as the other list actions: error always carries the message, and
            // recordsTotal and data are filled only after the Bad check.
            ResponseDT response = new ResponseDT {error = transaction.Message};

            if (transaction.State == TransactionState.Bad)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-USUARIO_CREAR")]
        public ActionResult Crear()
        {
            CrearUsuarioViewModel model = new CrearUsuarioViewModel();

            //Obtenemos las personas no usuarios
            UsuarioBl usuarioBl = new UsuarioBl();
            // This lookup uses the local UsuarioBl, not the session-bound field. Only people who
            // are not yet users become options, and a failure returns 500 before roles are loaded.
            Transaction transaction = usuarioBl.ListarOpcionesPersonasNoUsuarios<SelectListItem>();
            if (transaction.State == TransactionState.Bad)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaPersonas = transaction.Result;

            //Obtenemos Roles
            RolBl rolBl = new RolBl();
            // The transaction variable is reused. The person options were already copied into the
            // model, so overwriting it loses nothing.
            transaction = rolBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Bad)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaRoles = transaction.Result;

            // PartialView renders without the layout, so the markup is meant to be placed inside
            // another page.
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-USUARIO_CREAR")]
        public ActionResult Crear(CrearUsuarioViewModel model)
        {
            Transaction transaction;
            ResponseP response = new ResponseP();

            //Valida
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // Only a valid model reaches the business layer. With invalid input only message
                // is set, and state is left unassigned.
                transaction = _usuarioBl.Crear(model);
                response.message = transaction.Message;
                response.state = transaction.State == TransactionState.Good;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }


        [HasPermission("GES-USUARIO_EDITAR")]
        public ActionResult Editar(long id)
        {
            //Obtenemos el usuario
            Transaction transaction = _usuarioBl.Consultar<EditarUsuarioViewModel>(id);
            // A Bad result returns 500 before roles are fetched, so model is only used after a
            // successful Consultar.
            if (transaction.State == TransactionState.Bad)
                return new HttpStatusCodeResult(500, transaction.Message);

            var model = transaction.Result;

            //Obtenemos Roles
            RolBl rolBl = new RolBl();
            transaction = rolBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Bad)
                return new HttpStatusCodeResult(500, transaction.Message);

            // The role options come from RolBl and are attached after the user is loaded, so
            // Consultar does not have to supply them.
            model.ListaRoles = transaction.Result;

            return PartialView(model);

        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-USUARIO_EDITAR")]
        public ActionResult Editar(EditarUsuarioViewModel model)
        {
            Transaction transaction;
            ResponseP response = new ResponseP();

            //Valida
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // Same validate-then-call flow as the create POST: message always comes from the
                // transaction, and state is true only for Good.
                transaction = _usuarioBl.Editar(model);
                response.message = transaction.Message;
                response.state = transaction.State == TransactionState.Good;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// This action and the list actions after it have no HasPermission attribute, so only the
        /// class-level attributes apply to them.
        /// </summary>
        [HttpPost]
        public ActionResult ListarActivos(RequestDT request)
        {
            // Uses the session-bound _usuarioBl and answers in the same ResponseDT shape as
            // Listar.
            Transaction transaction = _usuarioBl.ListarActivos<UsuarioActivoViewModel>(request);
            ResponseDT response = new ResponseDT { error = transaction.Message };

            if (transaction.State == TransactionState.Bad)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Listado de todos los usuarios activos que no sean directores de area
        /// </summary>
        [HttpPost]
        public ActionResult ListarNoDirectores(RequestDT request)
        {
            Transaction transaction = _usuarioBl.ListarNoDirectores<UsuarioActivoViewModel>(request);
            ResponseDT response = new ResponseDT { error = transaction.Message };

            if (transaction.State == TransactionState.Bad)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Listado de todos los usuarios activos que no han sido asignados como directores del area id (No se pueden reasignar)
        /// </summary>
        [HttpPost]
        public ActionResult ListarNoAsignadosComoDirector(long id, RequestDT request)
        {
            // id is passed to the business layer unchanged along with the request, and the
            // filtering happens there.
            Transaction transaction = _usuarioBl.ListarNoAsignadosComoDirector<UsuarioActivoViewModel>(id, request);
            ResponseDT response = new ResponseDT { error = transaction.Message };

            if (transaction.State == TransactionState.Bad)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        public ActionResult ListarNoAsignados(long id, long usuarioId, RequestDT request)
        {
            // id and usuarioId are both passed through unchanged; this action only wraps the
            // result for the grid.
            Transaction transaction = _usuarioBl.ListarNoAsignados<UsuarioActivoViewModel>(id, usuarioId, request);
            ResponseDT response = new ResponseDT { error = transaction.Message };

            if (transaction.State == TransactionState.Bad)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }



    }
}
