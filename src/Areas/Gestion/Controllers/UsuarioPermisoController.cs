/*
 * Manages the permissions assigned to a single user, identified by the id in the route. GET Listar
 * passes that id to the view, and POST Listar returns that user's permissions as paged data-table
 * JSON. GET Crear builds a partial form with every permission option and the user id already
 * filled in. POST Crear and POST Editar check ModelState first and return a ResponseP. The
 * business object is built from the current session model.
 */
using PPE.Utils;
using System.Web;
using System.Web.Mvc;
using SelraVia.Areas.Gestion.Models;
using BL.Gestion;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class UsuarioPermisoController : Controller
    {
        private UsuarioPermisoBl _usuarioPermisoBl;

        public UsuarioPermisoController()
        {
            _usuarioPermisoBl = new UsuarioPermisoBl(Sesion.GetSesionModel());
        }

        [HasPermission("GES-USUARIO_PERMISO_LISTAR")]
        public ActionResult Listar(long id)
        {
            // The user id goes to the view in ViewBag so the list page can request that user's
            // permissions.
            ViewBag.IdUsuario = id;

            return View();
        }

        [HttpPost]
        [HasPermission("GES-USUARIO_PERMISO_LISTAR")]
        public ActionResult Listar(long id, RequestDT request)
        {
            var transaccion = _usuarioPermisoBl.Listar<UsuarioPermisoViewModel>(id, request);

            var response = new ResponseDT { error = transaccion.Message };
            // On error only the message is returned, without records.
            if (transaccion.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-USUARIO_PERMISO_CREAR")]
        public ActionResult Crear(long id)
        {
            var model = new CrearUsuarioPermisoViewModel();

            // The options list does not depend on id; id only fills UsuarioId below so the form
            // posts back for the right user.
            var transaccion = _usuarioPermisoBl.ListarOpciones<SelectListItem>();

            // Failing to load the options stops the form with a 500 carrying the business-layer
            // message.
            if (transaccion.State == TransactionState.Error) return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaccion.Message);

            model.ListaPermisos = transaccion.Result;

            model.UsuarioId = id;

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-USUARIO_PERMISO_CREAR")]
        public ActionResult Crear(CrearUsuarioPermisoViewModel model)
        {
            var response = new ResponseP();
            // An invalid model returns state false with a fixed message, and the business layer is
            // not called.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaccion = _usuarioPermisoBl.Crear(model);

                response.message = transaccion.Message;
                response.state = transaccion.State == TransactionState.Ok;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-USUARIO_PERMISO_EDITAR")]
        public ActionResult Editar(EditarUsuarioPermisoViewModel model)
        {
            var response = new ResponseP();
            // Edits follow the same validate-then-call pattern as Crear, with the same fixed
            // message for an invalid form.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaccion = _usuarioPermisoBl.Editar(model);

                response.message = transaccion.Message;
                response.state = transaccion.State == TransactionState.Ok;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
