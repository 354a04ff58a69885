/*
 * Manages user-department assignments. GET Listar and GET Crear only render views. POST Listar
 * returns paged data shaped for a data table, and it carries the transaction message as error.
 * POST Crear calls the business layer only for a valid model; otherwise it re-renders the partial
 * view with a form error. POST Editar passes its model straight to the business layer and returns
 * the outcome as JSON. The business object is created without a session model.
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
    public class UsuarioDepartamentoController : Controller
    {
        private UsuarioDepartamentoBl _usuarioDepartamentoBl;

        public UsuarioDepartamentoController()
        {
            _usuarioDepartamentoBl = new UsuarioDepartamentoBl();
        }

        [HasPermission("GES-USUARIO_DEPARTAMENTO_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        [HasPermission("GES-USUARIO_DEPARTAMENTO_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            var transaccion = _usuarioDepartamentoBl.Listar<UsuarioDepartamentoViewModel>(request);

            var response = new ResponseDT { error = transaccion.Message };
            // On error the client gets only the message, with no recordsTotal or data.
            if (transaccion.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-USUARIO_DEPARTAMENTO_CREAR")]
        public ActionResult Crear()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-USUARIO_DEPARTAMENTO_CREAR")]
        public ActionResult Crear(CrearUsuarioDepartamentoViewModel model)
        {
            // A valid model yields a JSON result whose state is true only when the transaction is
            // Ok.
            if (ModelState.IsValid)
            {
                var transaccion = _usuarioDepartamentoBl.Crear(model);
                var response = new ResponseP
                {
                    message = transaccion.Message,
                    state = transaccion.State == TransactionState.Ok
                };

                return Json(response, JsonRequestBehavior.AllowGet);
            }
            else
            {
                // The error is stored under the key "Error" so the re-rendered partial view can
                // show it beside the field errors.
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            }

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-USUARIO_DEPARTAMENTO_EDITAR")]
        public ActionResult Editar(EditarUsuarioDepartamentoViewModel model)
        {
            // No ModelState check is made here, so validation depends on the business layer.
            var transaccion = _usuarioDepartamentoBl.Editar(model);
            var response = new ResponseP
            {
                message = transaccion.Message,
                state = transaccion.State == TransactionState.Ok
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
