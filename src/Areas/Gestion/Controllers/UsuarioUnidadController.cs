/*
 * Manages the links between users and business units and the company set as each user's default,
 * through one UsuarioUnidadBl per controller instance. Most actions are gated by a HasPermission
 * code for list, create or edit, on top of the class-level authorization. The list endpoints
 * answer a paging request with a ResponseDT. On failure they still return a normal JSON response
 * with only the error field filled, so the client must check that field itself. Writes return a
 * ResponseP. Crear alone falls back to rendering the view with a model error when validation
 * fails.
 */
using PPE.Utils;
using System.Web.Mvc;
using SelraVia.Controllers;
using BL.Gestion;
using SelraVia.Areas.Gestion.Models;

namespace SelraVia.Areas.Gestion.Controllers
{
    [Authorize]
    [AuthorizeP]
    public class UsuarioUnidadController : Controller
    {
        /// <summary>
        /// Constructed with no arguments, unlike the supplier controller, so no session model is
        /// passed in here.
        /// </summary>
        UsuarioUnidadBl _usuarioUnidadBl;


        public UsuarioUnidadController()
        {
            _usuarioUnidadBl = new UsuarioUnidadBl();
        }


        [HasPermission("GES-USUARIO_UNIDAD_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        [HasPermission("GES-USUARIO_UNIDAD_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            var transaccion = _usuarioUnidadBl.Listar<UsuarioUnidadViewModel>(request);
            var response = new ResponseDT() { error = transaccion.Message };
            // Errors do not change the HTTP status; the JSON carries the error text with no total
            // and no data.
            if (transaccion.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-USUARIO_UNIDAD_CREAR")]
        public ActionResult Crear()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-USUARIO_UNIDAD_CREAR")]
        public ActionResult Crear(CrearUsuarioUnidadViewModel model)
        {
            if (!ModelState.IsValid)
            {
                // Adds the error under the key "Error" and falls through to View(model), so
                // invalid input gets HTML back while valid input gets JSON.
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            }
            else
            {
                var transaccion = _usuarioUnidadBl.Crear(model);
                var response = new ResponseP()
                {
                    message = transaccion.Message,
                    state = transaccion.State == TransactionState.Ok ? true : false
                };

                return Json(response, JsonRequestBehavior.AllowGet);
            }
            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-USUARIO_UNIDAD_EDITAR")]
        public ActionResult Editar(EditarUsuarioUnidadViewModel model)
        {
            // The model goes to the business layer without a ModelState check, so any rejection of
            // bad input must come from that call's result.
            var transaccion = _usuarioUnidadBl.Editar(model);
            var response = new ResponseP()
            {
                message = transaccion.Message,
                state = transaccion.State == TransactionState.Ok ? true : false
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-USUARIO_UNIDAD_EDITAR")]
        public ActionResult EditarPorDefecto(EditarUsuarioEmpresaDefectoViewModel model)
        {
            // Changes which company is the user's default, and the outcome is reported the same
            // way as Editar.
            var transaccion = _usuarioUnidadBl.EditarPorDefecto(model);
            var response = new ResponseP()
            {
                message = transaccion.Message,
                state = transaccion.State == TransactionState.Ok ? true : false
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarEmpresas(long id, RequestDT request)
        {
            var transaccion = _usuarioUnidadBl.ListarEmpresas<ListarEmpresaUnidadViewModel>(id, request);
            var response = new ResponseDT() { error = transaccion.Message };
            if (transaccion.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarUnidadesNoAsignadas(long id,long id2, RequestDT request)
        {
            // Both route ids are passed through in the same order, and the result is shaped as
            // ListarUnidadNegocioUnidadViewModel rows.
            var transaccion = _usuarioUnidadBl.ListarUnidadesNoAsignadas<ListarUnidadNegocioUnidadViewModel>(id, id2, request);
            var response = new ResponseDT() { error = transaccion.Message };
            if (transaccion.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

    }
}
