/*
 * Serves the screens and JSON endpoints for the ClienteTarifario records of one client, identified
 * by ClienteId. Reads and writes go through the single ClienteTarifarioBl built in the
 * constructor, and the group drop-down comes from a ClienteGrupoTarifarioBl created inside the
 * action. GET actions render a full or partial view, and POST actions answer with JSON: ResponseDT
 * for paged tables, or ResponseP with a state flag and message. Each business call returns State,
 * Message and Result, and these are mapped onto those responses. Class-level authorization
 * attributes apply to every action, and most actions also require a permission code.
 */
using BL.Gestion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class ClienteTarifarioController : Controller
    {
        /// <summary>
        /// ASP.NET MVC normally creates a new controller for each request, so each request gets its
        /// own business-layer instance.
        /// </summary>
        private readonly ClienteTarifarioBl _clienteTarifarioBl;

        public ClienteTarifarioController()
        {
            _clienteTarifarioBl = new ClienteTarifarioBl();
        }

        public ActionResult ListarClientes()
        {
            return View();
        }

        [HasPermission(new[] { "GES-CLIENTE_TARIFARIO_LISTAR" })]
        public ActionResult Listar(long id)
        {
            var model = new ListarClienteTarifarioViewModel
            {
                ClienteId = id
            };
            return View(model);
        }

        [HttpPost]
        [HasPermission(new[] { "GES-CLIENTE_TARIFARIO_LISTAR" })]
        public ActionResult Listar(long? id, RequestDT request)
        {
            // A missing id answers 404 before any business call is made.
            if (id == null)
                return new HttpStatusCodeResult(404);
            var clienteId = (long) id;

            var transactionResult = _clienteTarifarioBl.Listar<ListarClienteTarifarioViewModel>(clienteId, request);
            // The message is copied even on success. On Error the reply is still HTTP 200 JSON
            // that carries only this text, with no total or rows.
            var result = new ResponseDT {error = transactionResult.Message};
            if (transactionResult.State == TransactionState.Error) return Json(result, JsonRequestBehavior.AllowGet);
            result.recordsTotal = transactionResult.RecordsTotal;
            result.data = transactionResult.Result;
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [HasPermission(new[] { "GES-CLIENTE_TARIFARIO_CREAR" })]
        public ActionResult Crear(long id)
        {
            // These are the options for the group selector. If they cannot be loaded, no partial
            // is rendered and a 500 carrying the business message is returned.
            var gruposTarifarios = new ClienteGrupoTarifarioBl();
            var t = gruposTarifarios.ListarOpciones<SelectListItem>();
            if (t.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, t.Message);

            var model = new CrearClienteTarifarioViewModel
            {
                ClienteId = id,
                GruposTarifarios = t.Result
            };
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission(new[] { "GES-CLIENTE_TARIFARIO_CREAR" })]
        public ActionResult Crear(long? id, CrearClienteTarifarioViewModel model)
        {
            var p = new ResponseP();
            // Invalid input skips the business call, so the JSON carries only this fixed message
            // and state is never set to true.
            if (!ModelState.IsValid)
                p.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                // The route id is passed together with the posted model, and state is true only
                // when the business result is Ok.
                var result = _clienteTarifarioBl.Crear<CrearClienteTarifarioViewModel>((long)id, model);
                p.state = result.State == TransactionState.Ok;
                p.message = result.Message;
            }
            return Json(p, JsonRequestBehavior.AllowGet);
        }

        [HasPermission(new[] { "GES-CLIENTE_TARIFARIO_CAMBIAR_ESTADO" })]
        public ActionResult CambiarEstado(long? id, bool estado)
        {
            if (id == null)
                return new HttpStatusCodeResult(404);

            var t = _clienteTarifarioBl.CambiarEstadoClienteTarifarioPorId<CambiarEstadoClienteTarifarioViewModel>(
                (long) id, estado);
            // On Ok the business result itself is serialized. Any other state becomes a 500 whose
            // status description is the business message.
            return t.State == TransactionState.Ok
                ? (ActionResult) Json(t.Result, JsonRequestBehavior.AllowGet)
                : new HttpStatusCodeResult(500, t.Message);
        }

        [HasPermission(new[] {"GES-CLIENTE_TARIFARIO_EDITAR"})]
        public ActionResult Editar(long id)
        {
            var t = _clienteTarifarioBl.ConsultarClienteTarifarioPorId<CrearClienteTarifarioViewModel>(id);
            var clienteT = new CrearClienteTarifarioViewModel();
            // A failed lookup does not stop the action. The empty model is kept and the error goes
            // into ModelState for the partial to show, but a failure loading the groups below
            // still ends in a 500.
            if (t.State == TransactionState.Ok)
                clienteT = t.Result;
            else
                ModelState.AddModelError("Error", t.Message);

            var gruposTarifarios = new ClienteGrupoTarifarioBl();
            t = gruposTarifarios.ListarOpciones<SelectListItem>();
            if (t.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, t.Message);

            clienteT.GruposTarifarios = t.Result;
            return PartialView(clienteT);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission(new[] { "GES-CLIENTE_TARIFARIO_EDITAR" })]
        public ActionResult Editar(CrearClienteTarifarioViewModel model)
        {
            var p = new ResponseP();
            if (!ModelState.IsValid)
                p.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                // Unlike Crear, no route id is involved, so the business layer receives only the
                // posted model.
                var result = _clienteTarifarioBl.Editar(model);
                p.state = result.State == TransactionState.Ok;
                p.message = result.Message;
            }
            return Json(p, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ConsultarItemPorId(long id)
        {
            var result = _clienteTarifarioBl.ConsultarClienteTarifarioPorId<ConsultarClienteTarifarioItemPorIdViewModel>(id);
            var data = new ResponseP
            {
                message = result.Message
            };
            // data is filled whatever the state, so on failure the caller gets state not set to
            // true, the message, and whatever Result holds.
            if (result.State == TransactionState.Ok)
                data.state = true;

            data.data = result.Result;
            return Json(data, JsonRequestBehavior.AllowGet);
        }


    }
}
