/*
 * Manages client users: a list page with JSON grid data, creation, editing, and JSON lookups of
 * the clients and products linked to a user, plus dropdown options. Every data call goes through a
 * UsuarioClienteBl built from the session model when the controller is constructed. Crear POST has
 * two reply shapes: an invalid form re-renders the view with a model error, while a valid form
 * always answers with JSON. The business layer's State becomes a boolean state, and its Message is
 * returned as is.
 */
using BL.Gestion;
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class UsuarioClienteController : Controller
    {
        private UsuarioClienteBl _usuarioClienteBl;

        public UsuarioClienteController()
        {
            // The session model is captured once per controller instance and used by every action
            // below.
            _usuarioClienteBl = new UsuarioClienteBl(Sesion.GetSesionModel());
        }

        [HasPermission("GES-USUARIO_CLIENTE_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost, HasPermission("GES-USUARIO_CLIENTE_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            var result = _usuarioClienteBl.Listar<UsuarioClienteViewModel>(request);

            var response = new ResponseDT { error = result.Message };
            // A failure returns HTTP 200 JSON carrying only the message in error, so the grid gets
            // no data and no recordsTotal.
            if (result.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = result.RecordsTotal;
            response.data = result.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-USUARIO_CLIENTE_CREAR")]
        public ActionResult Crear()
        {
            return View();
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-USUARIO_CLIENTE_CREAR")]
        public ActionResult Crear(CrearUsuarioClienteViewModel model)
        {
            // The error is stored under the key "Error", and the method falls through to
            // View(model) so the form re-renders with the posted values.
            if (!ModelState.IsValid)
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            else
            {
                var result = _usuarioClienteBl.Crear(model);
                // A valid form always gets JSON, even when creation fails; the failure shows only
                // as state false plus the business layer's message.
                var response = new ResponseP { message = result.Message, state = result.State == TransactionState.OK };

                return Json(response, JsonRequestBehavior.AllowGet);
            }
            return View(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-USUARIO_CLIENTE_EDITAR")]
        public ActionResult Editar(EditarUsuarioClienteViewModel model)
        {
            // No ModelState check happens here; the bound model goes straight to the business
            // layer, and its result becomes the JSON reply.
            var result = _usuarioClienteBl.Editar(model);
            var response = new ResponseP { message = result.Message, state = result.State == TransactionState.OK };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarClientes(long id, RequestDT request)
        {
            // The route id scopes the client list, and request carries the grid's paging and
            // search input through to the business layer.
            var result = _usuarioClienteBl.ListarClientes<ListarClienteViewModel>(id, request);

            var response = new ResponseDT { error = result.Message };
            if (result.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            
            response.recordsTotal = result.RecordsTotal;
            response.data = result.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarProductos(long id, RequestDT request)
        {
            // This follows the same pattern as ListarClientes, but lists products scoped by the
            // same kind of id.
            var result = _usuarioClienteBl.ListarProductos<ListarProductoViewModel>(id, request);

            var response = new ResponseDT { error = result.Message };
            if (result.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            
            response.recordsTotal = result.RecordsTotal;
            response.data = result.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarOpcionesPorEmpresa(long empresaId)
        {
            // Unlike the business-unit variant, empresaId is non-nullable, so MVC model binding
            // fails the request when it is absent. The message is included in the reply.
            var result = _usuarioClienteBl.ListarOpcionesPorEmpresa<SelectListItem>(empresaId);
            var response = new ResponseP { message = result.Message, state = result.State == TransactionState.OK, data = result.Result };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarOpcionesProductoPorEmpresaYCliente(long empresaId, long clienteId)
        {
            // Both ids are required and non-nullable, and the options are filtered by company and
            // client together.
            var result = _usuarioClienteBl.ListarOpcionesProductoPorEmpresaYCliente<SelectListItem>(empresaId, clienteId);
            var response = new ResponseP { message = result.Message, state = result.State == TransactionState.OK, data = result.Result };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
