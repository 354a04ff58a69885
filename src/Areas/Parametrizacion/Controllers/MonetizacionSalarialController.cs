/*
 * Serves the salary monetization screens. GET actions return the list view or the create and edit
 * partial forms. POST actions pass the table request or the bound form model to a
 * MonetizacionSalarialBl that is created once per controller instance, then turn the Transaction
 * it returns into JSON. A failed listing becomes HTTP 500 with the business message. Create and
 * edit always answer with a ResponseP whose state is true only when the transaction state is Ok.
 */
using SelraVia.Areas.Parametrizacion.Models;
using System.Web.Mvc;
using BL.Parametrizacion;
using PPE.Utils;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class MonetizacionSalarialController : Controller
    {
        private MonetizacionSalarialBl _monetizacionSalarial;

        public MonetizacionSalarialController()
        {
            _monetizacionSalarial = new MonetizacionSalarialBl();
        }
    
        [HttpGet]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        public ActionResult Listar(RequestDT request)
        {
            var response = _monetizacionSalarial.Listar<MonetizacionSalarialViewModel>(request);

            var resp = new ResponseDT
            {
                error = response.Message,
            };

            // On failure the caller gets a 500 status carrying the message instead of a JSON body,
            // so the error field set above never reaches the client.
            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);         

            resp.data = response.Result;
            // recordsTotal is the count of the rows in this response's data, not a separate total
            // read from the transaction.
            resp.recordsTotal = resp.data.Count;

            return Json(resp, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public ActionResult Crear()
        {
            return PartialView();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Crear(RegistroMonetizacionSalarialViewModel model)
        {
            var response = new ResponseP();
            // With invalid model state the business layer is never called and state keeps its
            // default, so the client only receives this message.
            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                var trans = _monetizacionSalarial.Crear(model);
                response.state = (trans.State == TransactionState.Ok);
                response.message = trans.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public ActionResult Editar(long id)
        {
            // The id also goes to the partial through ViewBag, next to the model loaded below.
            ViewBag.Id = id;
            // A failed load stops with HTTP 500, so the partial is never rendered without a model.
            var transaction = _monetizacionSalarial.ConsultarPorId<RegistroMonetizacionSalarialViewModel>(id);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            return PartialView(transaction.Result);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Editar(RegistroMonetizacionSalarialViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                var trans = _monetizacionSalarial.Editar(model);
                response.state = (trans.State == TransactionState.Ok);
                response.message = trans.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }


    }
}
