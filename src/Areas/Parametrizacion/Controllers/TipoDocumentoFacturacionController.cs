/*
 * Serves the TipoDocumentoFacturacion list, create and edit screens through
 * TipoDocumentoFacturacionBl, built per controller instance from the session model. No action
 * carries its own HasPermission code, so only the class-level AuthorizeP and Authorize attributes
 * gate access. Create and edit post the same RegistroTipoDocumentoFacturacionViewModel and reply
 * with JSON holding a state flag and a message.
 */
using BL.Parametrizacion;
using SelraVia.Areas.Parametrizacion.Models.TipoDocumentoFacturacion;
using PPE.Utils;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class TipoDocumentoFacturacionController : Controller
    {
        private TipoDocumentoFacturacionBl _tipoFacturacionBl;

        public TipoDocumentoFacturacionController()
        {
            _tipoFacturacionBl = new TipoDocumentoFacturacionBl(Sesion.GetSesionModel());
        }

        [HttpGet]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        public ActionResult Listar(RequestDT request)
        {
            // Rows are mapped to TipoDocumentoFacturacionViewModel for the grid, with the total
            // count returned alongside.
            var transaction = _tipoFacturacionBl.Listar<TipoDocumentoFacturacionViewModel>(request);
            ResponseDT response = new ResponseDT() { error = transaction.Message };

            // Here a failed listing ends with HTTP 500 and the message as status description, so
            // the error text built into response above is never sent.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public ActionResult Crear()
        {
            // No model is passed to the partial view.
            return PartialView();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Crear(RegistroTipoDocumentoFacturacionViewModel model)
        {
            ResponseP response = new ResponseP();

            // When validation fails the business layer is skipped and only the message is set.
            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                var transaction = _tipoFacturacionBl.Crear(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public ActionResult Editar(long id)
        {
            // The requested id is put in ViewBag before the lookup, so the view can read it apart
            // from the model.
            ViewBag.Id = id;
            var transaction = _tipoFacturacionBl.ConsultarPorId<RegistroTipoDocumentoFacturacionViewModel>(id);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            // Result goes to the view as returned, without a cast.
            return PartialView(transaction.Result);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Editar(RegistroTipoDocumentoFacturacionViewModel model)
        {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                // Edit posts the same view model type as create, so both forms bind the same
                // fields.
                var transaction = _tipoFacturacionBl.Editar(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
