/*
 * Manages user-company assignments. It renders the list and create pages, returns paged assignment
 * data and the companies a given id has not been assigned as data-table JSON, and returns
 * per-company user options for dropdowns. Create, edit and set-default posts each map the
 * business-layer transaction to a ResponseP with state and message. The business object is built
 * with a null argument instead of a session model.
 */
using System.Web;
using System.Web.Mvc;
using SelraVia.Areas.Gestion.Models;
using DataAnnotationsExtensions;
using PPE.Utils;
using BL.Gestion;


namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class UsuarioEmpresaController : Controller
    {
        private UsuarioEmpresaBl _usuarioEmpresaBl;

        public UsuarioEmpresaController()
        {
            _usuarioEmpresaBl = new UsuarioEmpresaBl(null);
        }

        [HasPermission("GES-USUARIO_EMPRESA_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        [HasPermission("GES-USUARIO_EMPRESA_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            var transaccion = _usuarioEmpresaBl.Listar<UsuarioEmpresaViewModel>(request);

            var response = new ResponseDT { error = transaccion.Message };
            // A failed listing returns only the message in error, leaving recordsTotal and data
            // unset.
            if (transaccion.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-USUARIO_EMPRESA_CREAR")]
        public ActionResult Crear()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-USUARIO_EMPRESA_CREAR")]
        public ActionResult Crear(CrearUsuarioEmpresaViewModel model)
        {
            if (ModelState.IsValid)
            {
                // Only a valid model reaches the business layer; the JSON state is true only for
                // an Ok transaction.
                var transaccion =  _usuarioEmpresaBl.Crear(model); 
                var response = new ResponseP {
                    message = transaccion.Message,
                    state = transaccion.State == TransactionState.Ok
                };

                return Json(response, JsonRequestBehavior.AllowGet);
            }
            else
            {
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            }

            // An invalid model re-renders the full Crear view, not a partial, with the added
            // "Error" message.
            return View(model);
        }
        
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-USUARIO_EMPRESA_EDITAR")]
        public ActionResult Editar(EditarUsuarioEmpresaViewModel model)
        {
            // The model is passed without a ModelState check, unlike Crear.
            var transaccion = _usuarioEmpresaBl.Editar(model);
            var response = new ResponseP
            {
                message = transaccion.Message,
                state = transaccion.State == TransactionState.Ok
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-USUARIO_EMPRESA_EDITAR")]
        public ActionResult EditarPorDefecto(EditarUsuarioEmpresaDefectoViewModel model)
        {
            // Changes the default assignment through a separate view model and business call, and
            // reports the outcome the same way as Editar.
            var transaccion = _usuarioEmpresaBl.EditarPorDefecto(model);
            var response = new ResponseP
            {
                message = transaccion.Message,
                state = transaccion.State == TransactionState.Ok
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarEmpresasNoAsignadas(long id, RequestDT request)
        {
            // The id and the paging request go unchanged to the business layer; the response
            // follows the same error-then-data pattern as Listar.
            var transaccion = _usuarioEmpresaBl.ListarEmpresasNoAsignadas<ListarEmpresasViewModel>(id, request);

            var response = new ResponseDT { error = transaccion.Message };

            if (transaccion.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarOpcionesUsuariosPorEmpresa(long empresaId)
        {
            // Returns the user options for empresaId as SelectListItem in data. Unlike the list
            // actions, data is set even when the state is not Ok.
            var transaccion = _usuarioEmpresaBl.ListarOpcionesUsuariosPorEmpresa<SelectListItem>(empresaId);

            var response = new ResponseP{
                data = transaccion.Result,
                state = transaccion.State == TransactionState.Ok,
                message = transaccion.Message
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
