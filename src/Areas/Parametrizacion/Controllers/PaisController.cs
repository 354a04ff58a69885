/*
 * Handles country maintenance, with each action gated by a permission code and each POST form
 * protected by an anti-forgery token. A PaisBl built from the current session model runs the
 * queries and saves and returns a Transaction. Listing results map to a ResponseDT and saves map
 * to a ResponseP. Listing errors do not become HTTP 500. They come back as JSON with only the
 * error field filled, while a failed load for editing does return 500.
 */
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;
using System.Web.Mvc;


namespace SelraVia.Areas.Parametrizacion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class PaisController : Controller
    {
        private PaisBl _paisBl;
        public PaisController()
        {
            // The session model is read once, when the controller is constructed, and the business
            // layer works with that snapshot.
            _paisBl = new PaisBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-PAIS_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        [HasPermission("PAR-PAIS_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            Transaction transaction = _paisBl.Listar<PaisViewModel>(request);
            var response = new ResponseDT() { error = transaction.Message };

            // The reply keeps HTTP 200 on error: recordsTotal and data stay unset and the message
            // travels in the error field.
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            // The total comes from the transaction itself rather than from the number of returned
            // rows.
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-PAIS_CREAR")]
        public ActionResult Crear()
        {
            return PartialView();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-PAIS_CREAR")]
        public ActionResult Crear(CrearPaisViewModel model)
        {
            ResponseP response = new ResponseP();
            // Failed validation skips the save entirely and leaves state at its default.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                Transaction trans = _paisBl.Crear(model);
                response.state = (trans.State == TransactionState.Ok);
                response.message = trans.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-PAIS_EDITAR")]
        public ActionResult Editar(long id)
        {
            Transaction transaction = _paisBl.Consultar<EditarPaisViewModel>(id);
            // A load failure returns 500 instead of rendering an empty edit form.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            // Because Result goes through dynamic, the partial view receives whatever object the
            // business layer stored there, with no type check here.
            dynamic trmCrear = transaction.Result;
            return PartialView(trmCrear);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-PAIS_EDITAR")]
        public ActionResult Editar(EditarPaisViewModel model)
        {
            ResponseP response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                Transaction trans = _paisBl.Editar(model);
                response.state = (trans.State == TransactionState.Ok);
                response.message = trans.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
