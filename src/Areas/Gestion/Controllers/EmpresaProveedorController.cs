/*
 * Serves the company-provider screens: a menu page, a list page with a JSON feed for a paged
 * table, a state toggle, a detail page and a feed of select options. Every action hands its work
 * to a business-logic object and maps the transaction it returns. Page actions turn an Error state
 * into HTTP 500 carrying the message, and JSON actions copy the message and an Ok flag into a
 * response object. Menu, Listar and Ver write the route id back onto the model as EmpresaId, so
 * the view has the company id next to the loaded data.
 */
using System.Web.Mvc;
using BL.General;
using BL.Gestion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Helpers;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP, Authorize]
    public class EmpresaProveedorController : Controller
    {
        /// <summary>
        /// One instance per controller object, built in the constructor; MVC's default factory
        /// creates a controller for each request.
        /// </summary>
        private readonly EmpresaProveedorBl _empresaProveedorBl;

        public EmpresaProveedorController()
        {
            _empresaProveedorBl = new EmpresaProveedorBl();
        }

        [HasPermission("GES-EMPRESA_PROVEEDOR_MENU")]
        public ActionResult Menu(long id)
        {
            var empresaBl = new EmpresaBl();
            // The generic argument picks the view-model type the result is built as, and the `as`
            // cast below relies on it matching.
            var transaction = empresaBl.ConsultarNombreLogo<MenuEmpresaProveedorViewModel>(id);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var model = transaction.Result as MenuEmpresaProveedorViewModel;
            // The route id is copied onto the model so the view keeps the company id alongside the
            // looked-up name and logo.
            model.EmpresaId = id;

            return View(model);
        }

        [HasPermission("GES-EMPRESA_PROVEEDOR_LISTAR")]
        public ActionResult Listar(long id)
        {
            var empresaBl = new EmpresaBl();
            var transaction = empresaBl.ConsultarNombreLogo<ListarEmpresaProveedorViewModel>(id);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var model = transaction.Result as ListarEmpresaProveedorViewModel;
            model.EmpresaId = id;

            return View(model);
        }

        [HttpPost, HasPermission("GES-EMPRESA_PROVEEDOR_LISTAR")]
        public ActionResult Listar(long id, RequestDT request)
        {
            // The two type arguments are the row type and the nested list type the rows carry;
            // request holds the table's paging and search values.
            var transaccion = _empresaProveedorBl.ConsultarEmpresaProveedores<EmpresaProveedorViewModel, ListaServiciosViewModel>(id, request);
            
            // error is filled before the state check, so an error still comes back as JSON. In
            // that case recordsTotal and data are left unset.
            var response = new ResponseDT { error = transaccion.Message };
            if (transaccion.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost, HasPermission("GES-EMPRESA_PROVEEDOR_CAMBIAR_ESTADO")]
        public ActionResult CambiarEstado(long id, bool estado)
        {
            var transaccion = _empresaProveedorBl.CambiarEstadoEmpresaProveedorPorId(id, estado);
            // state is true only for TransactionState.Ok, so any other state reaches the client as
            // false along with the message.
            var response = new ResponseP { message = transaccion.Message, state = transaccion.State == TransactionState.Ok };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-EMPRESA_PROVEEDOR_VER")]
        public ActionResult Ver(long id, long proveedorId)
        {
            var transaccion = _empresaProveedorBl.ConsultarEmpresaProveedorPorId<VerEmpresaProveedorViewModel>(id, proveedorId, false);
            if (transaccion.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaccion.Message);

            // dynamic lets EmpresaId be set by name at run time; if the result type lacks a
            // writable EmpresaId, the runtime binder throws.
            dynamic model = transaccion.Result;
            model.EmpresaId = id;

            return View(model);
        }

        [HttpPost]
        public ActionResult ListarOpcionesPorEmpresa(long id)
        {
            // Carries no permission attribute of its own, so only the class-level attributes apply
            // to it.
            var transaccion = _empresaProveedorBl.ListarOpciones<SelectListItem>(id);

            var response = new ResponseP
            {
                message = transaccion.Message,
                data = transaccion.Result,
                state = transaccion.State == TransactionState.Ok
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
