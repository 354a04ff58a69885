/*
 * Handles contacts belonging to a client. It provides a listing page filtered by the client's
 * companies, JSON listings and option lists, and partial-view forms to create and edit contacts.
 * `ClienteContactoBl` is built from the session model when the controller is constructed, while
 * `EmpresaClientesBl` and `CargoBl` are created inside the single actions that need them. POST
 * handlers validate the model state, call the business layer, and report its `State` and `Message`
 * as JSON.
 */
#region

using System.Web.Mvc;
using BL.Gestion;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Areas.Gestion.Models.ClienteContacto;
using PPE.Utils;

#endregion

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class ClienteContactoController : Controller
    {
        private ClienteContactoBl _clienteContactoBl;
        public ClienteContactoController()
        {
            // The session model is read once, at construction, so every action on this instance
            // uses the same session data.
            _clienteContactoBl = new ClienteContactoBl(Sesion.GetSesionModel());
        }

        public ActionResult ListarClientes()
        {
            return View();
        }

        [HttpGet]
        public ActionResult Listar(long id)
        {
            ListarEmpresaClienteContactoViewModel model = new ListarEmpresaClienteContactoViewModel() { ClienteId = id };
            EmpresaClientesBl empresaBl = new EmpresaClientesBl();
            // The client's companies fill `ListaEmpresas`, which the view can offer as a filter
            // for the optional `empresaId` of the JSON listing.
            var trans = empresaBl.ListarOpcionesPorCliente<SelectListItem>(id);

            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            model.ListaEmpresas = trans.Result;
            // The client id is passed both in the model and in `ViewBag`.
            ViewBag.Id = id;
            return View(model);
        }

        /// <summary>
        /// This overload has no verb attribute. MVC prefers an action whose selector attribute
        /// matches, so GET requests go to the `[HttpGet]` overload and other verbs, such as POST,
        /// come here.
        /// </summary>
        public ActionResult Listar(long id, RequestDT request, long? empresaId)
        {
            var trans = _clienteContactoBl.ListarPorCliente<EmpresaClienteContactoViewModel>(id, request, empresaId);
            // The message is copied before the state check, as with the other listings.
            ResponseDT dt = new ResponseDT { error = trans.Message };

            if (trans.State == TransactionState.Error)
                return Json(dt, JsonRequestBehavior.AllowGet);

            dt.recordsTotal = trans.RecordsTotal;
            dt.data = trans.Result;
            return Json(dt, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public ActionResult Crear(long id)
        {
            CargoBl cargoBl = new CargoBl();
            var trans = cargoBl.ListarOpciones<SelectListItem>();

            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            // The route id becomes `ClientesId`, and the position options come from `CargoBl`.
            var model = new RegistroClienteContactoViewmodel() { Cargos = trans.Result, ClientesId = id };
            return PartialView(model);
        }

        [HttpPost]
        public ActionResult Crear(RegistroClienteContactoViewmodel model)
        {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                var trans = _clienteContactoBl.Crear(model);
                response.state = trans.State == TransactionState.Completed;
                response.message = trans.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarOpciones(long clienteId)
        {
            var trans = _clienteContactoBl.ListarOpciones<SelectListItem>(clienteId);
            // Unlike the area options, errors are not turned into a 500. The client always gets
            // JSON and must check `state`, with `data` holding whatever the transaction returned.
            ResponseP response = new ResponseP
            {
                data = trans.Result,
                message = trans.Message,
                state = trans.State == TransactionState.Completed
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-EMPRESA_CLIENTE_CONTACTOS_EDITAR")]
        public ActionResult Editar(long id)
        {
            var trans = _clienteContactoBl.Consultar<EditarEmpresaClienteContactoViewModel>(id);
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var model = trans.Result as EditarEmpresaClienteContactoViewModel;

            // The month list is attached here because the model loaded from the business layer
            // does not include it.
            model.ListaMes = GestionCustom.ListaMeses;
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_CLIENTE_CONTACTOS_EDITAR")]
        public ActionResult Editar(EditarEmpresaClienteContactoViewModel model)
        {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var trans = _clienteContactoBl.Editar(model);
                // `Message` is passed through whether or not the edit completed, so the client can
                // show it in both cases.
                response.message = trans.Message;
                response.state = trans.State == TransactionState.Completed;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
