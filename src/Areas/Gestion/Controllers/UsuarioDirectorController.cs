/*
 * Manages director users: a list page with JSON grid data, creation through a full-page form, and
 * editing through a JSON reply. All data calls go through a UsuarioDirectorBl that, unlike the
 * other Gestion controllers here, is built without a session model. Successful creation redirects
 * back to the list in the Gestion area; any validation or business failure re-renders the form
 * with an error.
 */
using BL.Gestion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class UsuarioDirectorController : Controller
    {
        private UsuarioDirectorBl _usuarioDirectorBl;

        public UsuarioDirectorController()
        {
            // No session model is passed, so this business layer is created with no per-session
            // state.
            _usuarioDirectorBl = new UsuarioDirectorBl();
        }

        [HasPermission("GES-USUARIO_DIRECTOR_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost, HasPermission("GES-USUARIO_DIRECTOR_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            var result = _usuarioDirectorBl.Listar<UsuarioDirectorViewModel>(request);

            var response = new ResponseDT { error = result.Message };
            if (result.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = result.RecordsTotal;
            response.data = result.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-USUARIO_DIRECTOR_CREAR")]
        public ActionResult Crear()
        {
            return View();
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-USUARIO_DIRECTOR_CREAR")]
        public ActionResult Crear(CrearUsuarioDirectorViewModel model)
        {
            // Validation errors and business errors both land under the model-state key "Error",
            // so the view shows either kind in the same place.
            if (!ModelState.IsValid)
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            else
            {
                var result = _usuarioDirectorBl.Crear(model);
                if (result.State == TransactionState.Error)
                    ModelState.AddModelError("Error", result.Message);
                else
                    return RedirectToAction("Listar", "UsuarioDirector", new { Area = "Gestion" });
            }
            return View(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-USUARIO_DIRECTOR_EDITAR")]
        public ActionResult Editar(EditarUsuarioDirectorViewModel model)
        {
            // The model goes to the business layer without a ModelState check, and the result's
            // State is mapped to a boolean for the JSON reply.
            var result = _usuarioDirectorBl.Editar(model);
            var response = new ResponseP { message = result.Message, state = result.State == TransactionState.OK };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
