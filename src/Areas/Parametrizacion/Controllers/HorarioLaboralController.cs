/*
 * Lets the user view and save the work-schedule record. The GET loads it through the business
 * object and renders a full view, answering 500 with the message on failure. The POST validates
 * the form, passes it to Editar and reports the outcome as JSON, with state true only for an Ok
 * transaction.
 */
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class HorarioLaboralController : Controller
    {
        private HorarioLaboralBl _horarioLaboralBl;

        public HorarioLaboralController()
        {
            _horarioLaboralBl = new HorarioLaboralBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-HORARIO_LABORAL_EDITAR")]
        public ActionResult Editar()
        {
            var transaction = _horarioLaboralBl.Consultar<HorarioLaboralViewModel>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);
            var model = transaction.Result as HorarioLaboralViewModel;
            return View(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("PAR-HORARIO_LABORAL_EDITAR")]
        public ActionResult Editar(HorarioLaboralViewModel model)
        {
            var response = new ResponseP();
            // A failed model binding skips the business call and returns only the generic message.
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            var transaction = _horarioLaboralBl.Editar(model);
            response.state = transaction.State == TransactionState.Ok;
            response.message = transaction.Message;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

    }
}
