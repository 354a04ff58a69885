/*
 * Lists, creates and edits responsible-user records through one UsuarioResponsableBl created in
 * the constructor. The list POST returns a ResponseDT with count and rows unless the transaction
 * is Bad. The write POSTs return a ResponseP whose state is true only for Good. When validation
 * fails, create answers with a partial view of the submitted model instead of JSON.
 */
using System.Web.Mvc;
using BL.Gestion;
using SelraVia.Areas.Gestion.Models;
using PPE.Utils;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class UsuarioResponsableController : Controller
    {
        private readonly UsuarioResponsableBl _usuarioResponsableBl;

        public UsuarioResponsableController()
        {
            this._usuarioResponsableBl = new UsuarioResponsableBl();
        }

        [HasPermission("GES-USUARIO_RESPONSABLE_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }
        
        [HttpPost]
        [HasPermission("GES-USUARIO_RESPONSABLE_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            Transaction transaction = _usuarioResponsableBl.Listar<UsuarioResponsableViewModel>(request);
            // error holds the message on every outcome, and count and rows are added only past the
            // Bad check.
            ResponseDT response = new ResponseDT {error = transaction.Message};

            if (transaction.State == TransactionState.Bad)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-USUARIO_RESPONSABLE_CREAR")]
        public ActionResult Crear()
        {
            return View();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-USUARIO_RESPONSABLE_CREAR")]
        public ActionResult Crear(CrearUsuarioResponsableViewModel model)
        {
            // With invalid input the error is recorded in ModelState and control falls through to
            // PartialView, so the caller receives HTML instead of JSON.
            if (!ModelState.IsValid)
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            else
            {
                Transaction transaction = _usuarioResponsableBl.Crear(model);
                var response = new ResponseP { message = transaction.Message, state = transaction.State == TransactionState.Good};
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            // Reached only when ModelState is invalid, because the valid branch returns inside the
            // else.
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-USUARIO_RESPONSABLE_EDITAR")]
        public ActionResult Editar(EditarUsuarioResponsableViewModel model)
        {
            // The model goes to the business layer without a ModelState check, so the transaction
            // alone decides the message and state.
            Transaction transaction = _usuarioResponsableBl.Editar(model);
            var response = new ResponseP { message = transaction.Message, state = transaction.State == TransactionState.Good};
            return Json(response, JsonRequestBehavior.AllowGet);
        }

    }
}
