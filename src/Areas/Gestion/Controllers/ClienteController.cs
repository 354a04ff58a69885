/*
 * Serves the web screens and AJAX endpoints for client records: listing, creating, viewing,
 * editing, changing status, linking clients to companies and filling dropdowns. Each action hands
 * the work to a business-layer object and reads back a transaction carrying State, Message, Result
 * and, for lists, RecordsTotal. Page-rendering GET actions and the table-listing POSTs turn an
 * Error state into an HTTP 500. Form POSTs instead always return JSON with a boolean state and a
 * message. The edit page chains lookups (country, then department, then city), and each later
 * lookup depends on a value loaded by the one before it.
 */
#region

using System.Web.Mvc;
using BL.Gestion;
using BL.Parametrizacion;
using SelraVia.Areas.Gestion.Models;
using PPE.Utils;

#endregion

namespace SelraVia.Areas.Gestion.Controllers
{
  [AuthorizeP]
  [Authorize]
    public class ClienteController : Controller
    {
        /// <summary>
        /// One business-layer instance is created per controller object and is shared by all of its
        /// actions; the country, department, city and company services are instead created inside
        /// the actions that need them.
        /// </summary>
        private readonly ClienteBl _clienteBl;

        public ClienteController()
        {
            _clienteBl = new ClienteBl();
        }

        #region Menú Cliente

        [HasPermission("GES-CLIENTE_MENU")]
        public ActionResult Menu(long id)
        {
            // Only the id is passed to the view; no client lookup happens here, so a nonexistent
            // id still renders the menu.
            var model = new MenuClienteViewModel { Id = id };
            return View(model);
        }

        #endregion Menú Cliente

        #region Listar

        [HasPermission("GES-CLIENTE_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        [HasPermission("GES-CLIENTE_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            var transaction = _clienteBl.Listar<ClienteViewModel>(request);
            // The error field is filled from Message before the state is checked, so a successful
            // response still carries whatever message the business layer returned.
            var response = new ResponseDT { error = transaction.Message };

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            // recordsTotal and data come straight from the transaction, so the request's paging
            // and filtering are applied in the business layer, not here.
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        #endregion Listar

        #region Crear

        [HasPermission("GES-CLIENTE_CREAR")]
        public ActionResult Crear()
        {
            var paisBl = new PaisBl();
            var transaction = paisBl.ListarOpciones<SelectListItem>();

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            // The create form only needs the country list up front; departments and cities are not
            // loaded here.
            var model = new CrearClienteViewModel { ListaPaises = transaction.Result };
            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-CLIENTE_CREAR")]
        public ActionResult Crear(CrearClienteViewModel model)
        {
            var response = new ResponseP();
            // On invalid input the business layer is never called and state is left unassigned, so
            // the client sees the generic form message rather than a validation detail.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _clienteBl.Crear(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-CLIENTE_CREAR")]
        public ActionResult Asociar(string nombreContenedor, string metodoRegistro)
        {
            var empresaBl = new EmpresaBl();
            // Only companies the business layer considers active are offered for association.
            var transaction = empresaBl.ListarOpcionesPorEstadoActivo<SelectListItem>();

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var model = new AsociarEmpresaClienteViewModel { ListaEmpresas = transaction.Result };
            // The caller's container name is exposed to the partial view under the key
            // nombreTabla, not under its parameter name, so the view must read it by that key.
            ViewBag.metodoRegistro = metodoRegistro;
            ViewBag.nombreTabla = nombreContenedor;
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-CLIENTE_CREAR")]
        public ActionResult Asociar(AsociarEmpresaClienteViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _clienteBl.AsociarClienteEmpresa(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        #endregion Crear

        #region Ver

        [HasPermission("GES-CLIENTE_VER")]
        public ActionResult Ver(long id)
        {
            // Any failure loading the client, including whatever the business layer reports for an
            // unknown id, surfaces as a 500 rather than a not-found page.
            var transaction = _clienteBl.Consultar<VerClienteViewModel>(id);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var model = transaction.Result;
            return View(model);
        }

        [HttpPost]
        [HasPermission("GES-CLIENTE_VER")]
        public ActionResult ListarAsociacionClienteEmpresas(long id, RequestDT request)
        {
            // The client id scopes the list, and the request carries the table's paging and filter
            // parameters; the response shape matches the main Listar action.
            var transaction = _clienteBl.ListarAsociacionClienteEmpresas<AsociacionEmpresaClienteViewModel>(id, request);
            var response = new ResponseDT { error = transaction.Message };

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        #endregion Ver

        #region Editar

        [HasPermission("GES-CLIENTE_EDITAR")]
        public ActionResult Editar(long id)
        {
            // The same transaction variable is reused for every lookup below, so each of those
            // calls must return a transaction of the same type.
            var transaction = _clienteBl.Consultar<EditarClienteViewModel>(id, true);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var model = transaction.Result;
            var paisBl = new PaisBl();
            transaction = paisBl.ListarOpciones<SelectListItem>();

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            model.ListaPaises = transaction.Result;

            // The dropdowns are filled step by step: with PaisId 0 the view gets only countries;
            // with PaisId 5 and DepartamentoId 0 it gets countries and that country's departments;
            // only when both are positive is the city list loaded too.
            if (model.PaisId <= 0)
                return View(model);

            var departamentoBl = new DepartamentoBl();
            transaction = departamentoBl.ListarOpcionesPorPais<SelectListItem>(model.PaisId);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            model.ListaDepartamentos = transaction.Result;

            if (model.DepartamentoId <= 0)
                return View(model);

            var ciudadBl = new CiudadBl();
            transaction = ciudadBl.ListarOpcionesPorDepartamento<SelectListItem>(model.DepartamentoId);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            model.ListaCiudades = transaction.Result;
            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-CLIENTE_EDITAR")]
        public ActionResult Editar(EditarClienteViewModel model)
        {
            var response = new ResponseP();
            // Same pattern as Crear: invalid input skips the business call and returns only the
            // generic message.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _clienteBl.Editar(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-CLIENTE_EDITAR")]
        public ActionResult CambiarEstadoAsociaionClienteEmpresa(CambiarEstadoAsociacionClienteEmpresaViewModel model)
        {
            // Unlike the form actions, no ModelState check is made; the model goes straight to the
            // business layer, which decides validity through its returned state and message.
            var transaction = _clienteBl.CambiarEstadoAsociacionClienteEmpresa(model);
            var response = new ResponseP
            {
                state = transaction.State == TransactionState.Ok,
                message = transaction.Message
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-CLIENTE_EDITAR")]
        public ActionResult CambiarEstado(CambiarEstadoClienteViewModel model)
        {
            // The client's status change is applied directly and reported as JSON, with the same
            // state and message mapping as the association status change above.
            var transaction = _clienteBl.CambiarEstado(model);
            var response = new ResponseP
            {
                state = transaction.State == TransactionState.Ok,
                message = transaction.Message
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        #endregion Editar

        #region Combos

        /// <summary>
        /// These dropdown actions carry no per-action permission attribute, so only the class-level
        /// authorization applies to them.
        /// </summary>
        [HttpPost]
        public ActionResult ListarActivos()
        {
            var transaction = _clienteBl.ListarActivos<ClienteActivoViewModel>();
            var response = new ResponseDT { error = transaction.Message };

            // An error returns a 500 here, whereas the two option actions below report failure
            // only through state.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarPorEmpresa(long empresaId)
        {
            var transaction = _clienteBl.ListarOpcionesClientesPorEmpresa<SelectListItem>(empresaId);
            // On failure state is false and data is whatever Result holds; no message is returned,
            // so callers can only test state.
            var response = new ResponseP { state = transaction.State == TransactionState.Ok, data = transaction.Result };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarOpciones()
        {
          var transaction = _clienteBl.ListarOpciones<SelectListItem>();
          // Lists every client option without a company filter, using the same response shape as
          // ListarPorEmpresa.
          var response = new ResponseP { state = transaction.State == TransactionState.Ok, data = transaction.Result };
          return Json(response, JsonRequestBehavior.AllowGet);
        }

        #endregion Combos
    }
}
