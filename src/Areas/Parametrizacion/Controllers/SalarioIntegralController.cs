/*
 * Serves the integral salary screens using only the class-level authorization attributes, with no
 * per-action permission codes. Listing, creating and editing go through a SalarioIntegralBl that
 * is created without a session model. A failed listing returns HTTP 500 with the business message;
 * otherwise recordsTotal and data are copied from the Transaction. Saves return a ResponseP whose
 * state mirrors a successful transaction.
 */
using SelraVia.Areas.Parametrizacion.Models;
using System.Web.Mvc;
using BL.Parametrizacion;
using PPE.Utils;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class SalarioIntegralController : Controller
    {
        private SalarioIntegralBl _salarioIntegralBl;

        public SalarioIntegralController()
        {
            _salarioIntegralBl = new SalarioIntegralBl();
        }
    
        [HttpGet]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        public ActionResult Listar(RequestDT request)
        {
            var response = _salarioIntegralBl.Listar<SalarioIntegralViewModel>(request);

            var resp = new ResponseDT
            {
                error = response.Message,
            };

            // The error field filled above is discarded on this path, because the client receives
            // only a 500 status and its message.
            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);         
            
            // recordsTotal is the transaction's own total, not the length of the returned data.
            resp.recordsTotal = response.RecordsTotal;
            resp.data = response.Result;

            return Json(resp, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public ActionResult Crear()
        {
            return PartialView();
        }

        [HttpPost]
        public ActionResult Crear(RegistroSalarioIntegralViewModel model)
        {
            var response = new ResponseP();
            // Invalid input skips the business call and leaves state at its default, so the form
            // only gets this message.
            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                var trans = _salarioIntegralBl.Crear(model);
                response.state = (trans.State == TransactionState.Ok);
                response.message = trans.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public ActionResult Editar(long id)
        {
            // The id is exposed to the partial through ViewBag in addition to the loaded model.
            ViewBag.Id = id;
            // A failed lookup ends in HTTP 500, so the edit partial never renders without its
            // model.
            var transaction = _salarioIntegralBl.ConsultarSalario<RegistroSalarioIntegralViewModel>(id);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            return PartialView(transaction.Result);
        }

        [HttpPost]
        public ActionResult Editar(RegistroSalarioIntegralViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                var trans = _salarioIntegralBl.Editar(model);
                response.state = (trans.State == TransactionState.Ok);
                response.message = trans.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }


    }
}
