/*
 * Lists, creates and edits assigned-user records by passing each request to one UsuarioAsignadoBl
 * instance and turning the Transaction it returns into JSON. GET actions only render views. The
 * list POST returns a ResponseDT, and the write POSTs return a ResponseP, each filled from the
 * transaction's State, Message and Result.
 */
using System.Web.Mvc;
using BL.Gestion;
using SelraVia.Areas.Gestion.Models;
using PPE.Utils;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class UsuarioAsignadoController : Controller
    {
        /// <summary>
        /// Set only in the constructor and shared by the three POST actions of this instance.
        /// </summary>
        private readonly UsuarioAsignadoBl _usuarioAsignadoBl;

        public UsuarioAsignadoController()
        {
            this._usuarioAsignadoBl = new UsuarioAsignadoBl();
        }

        [HasPermission("GES-USUARIO_ASIGNADO_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        [HasPermission("GES-USUARIO_ASIGNADO_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            Transaction transaction = _usuarioAsignadoBl.Listar<UsuarioAsignadoViewModel>(request);
            // The message goes into error before the state is checked, so error is present on both
            // outcomes; recordsTotal and data are set only past the Bad check.
            ResponseDT response = new ResponseDT { error = transaction.Message };

            if (transaction.State == TransactionState.Bad)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-USUARIO_ASIGNADO_CREAR")]
        public ActionResult Crear()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-USUARIO_ASIGNADO_CREAR")]
        public ActionResult Crear(CrearUsuarioAsignadoViewModel model)
        {
            Transaction transaction;
            ResponseP response = new ResponseP();

            // valida
            if (!ModelState.IsValid)
            {
                // The action still returns JSON, so the client sees the text through
                // response.message; state is not assigned on this path.
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
                response.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                transaction = _usuarioAsignadoBl.Crear(model);
                // state is assigned only when the call succeeded; on failure it keeps its initial
                // value, while message and data are still copied.
                if (transaction.State == TransactionState.Good)
                    response.state = transaction.State == TransactionState.Good;
                response.message = transaction.Message;
                response.data = transaction.Result;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-USUARIO_ASIGNADO_EDITAR")]
        public ActionResult Editar(EditarUsuarioAsignadoViewModel model)
        {
            if (!ModelState.IsValid)
            {
                // Invalid input returns early without reaching the business layer.
                return Json(new ResponseP { message = "Debes diligenciar el formulario correctamente." }, JsonRequestBehavior.AllowGet);
            }
            Transaction transaction = _usuarioAsignadoBl.Editar(model);
            var response = new ResponseP { message = transaction.Message, state = transaction.State == TransactionState.Good};
            return Json(response, JsonRequestBehavior.AllowGet);
        }

    }
}
