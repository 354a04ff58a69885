/*
 * Serves the Parametrizacion screens for entidades de pensión: a list view and create and edit
 * forms in partial views. Form GETs load country options from a new PaisBl, and the edit form
 * first loads the record from EntidadPensionBl. POSTs validate the model, hand it to that business
 * object and answer with JSON built from the transaction State and Message. If loading a form's
 * data fails, the client gets HTTP 500.
 */
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class EntidadPensionController : Controller
    {
        /// <summary>
        /// readonly means the field is set only in the constructor, so every action uses the
        /// instance built from the session model at that point.
        /// </summary>
        private readonly EntidadPensionBl _entidadPensionBl;

        public EntidadPensionController()
        {
            _entidadPensionBl = new EntidadPensionBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-ENTIDAD_PENSION_LISTAR")] 
        public ActionResult Listar()
        {
            return View();
        }

         
        [HttpPost]
        [HasPermission("PAR-ENTIDAD_PENSION_LISTAR")] 
        public ActionResult Listar(RequestDT request)
        {
            var transaction = _entidadPensionBl.Listar<EntidadPensionViewModel>(request);
            // Message goes into error whether or not the call failed. On Error, recordsTotal and
            // data stay unset and the status is still 200.
            var response = new ResponseDT { error = transaction.Message };
            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }
         
        [HasPermission("PAR-ENTIDAD_PENSION_CREAR")]
        public ActionResult Crear()
        {
            var paisBl = new PaisBl();
            var transaction = paisBl.ListarOpciones<SelectListItem>();

            // When the country options cannot be loaded, the client gets HTTP 500 carrying Message
            // rather than the create form.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var model = new CrearEntidadPensionViewModel
            {
                ListaPaises = transaction.Result
            };
            return PartialView(model);
        }
         
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-ENTIDAD_PENSION_CREAR")] 
        public ActionResult Crear(CrearEntidadPensionViewModel model)
        {
            var response = new ResponseP();
            // With an invalid model the business object is not called and state is left as
            // ResponseP initialises it.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _entidadPensionBl.Crear(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
         
        [HasPermission("PAR-ENTIDAD_PENSION_EDITAR")]
        public ActionResult Editar(long id)
        {
            // Consultar runs before the country list, so a failed lookup answers 500 without a
            // PaisBl call.
            var transaction = _entidadPensionBl.Consultar<EditarEntidadPensionViewModel>(id);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            // If Result is not an EditarEntidadPensionViewModel, the as cast leaves model null.
            // The null check then skips attaching the options and the partial view gets a null
            // model.
            var model = transaction.Result as EditarEntidadPensionViewModel;
            var paisBl = new PaisBl();
            transaction = paisBl.ListarOpciones<SelectListItem>();

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            if (model != null) model.ListaPaises = transaction.Result;
            return PartialView(model);
        }
         
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-ENTIDAD_PENSION_EDITAR")]
        public ActionResult Editar(EditarEntidadPensionViewModel model)
        {
            var response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // state becomes true only for TransactionState.Ok, and Message is returned as the
                // business layer wrote it.
                var transaction = _entidadPensionBl.Editar(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
