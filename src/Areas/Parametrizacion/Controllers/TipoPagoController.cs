/*
 * Serves the TipoPago list, create and edit screens, with a separate HasPermission code on each
 * action on top of the class-level authorization. GET actions return the list view or the partial
 * views for the forms, and POST actions pass grid requests or bound forms to TipoPagoBl and reply
 * with JSON.
 */
using System.Web;
using System.Web.Mvc;
using SelraVia.Areas.Parametrizacion.Models;
using BL.Parametrizacion;
using PPE.Utils;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class TipoPagoController : Controller
    {
        /// <summary>
        /// Built in the constructor from the session model and used by every action of this
        /// controller instance.
        /// </summary>
        private TipoPagoBl _TipoPagoBl;

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public TipoPagoController()
        {
            _TipoPagoBl = new TipoPagoBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-TIPO_PAGO_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost, HasPermission("PAR-TIPO_PAGO_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            // Grid request goes to the business layer, which returns a page of rows in Result and
            // the total count in RecordsTotal.
            var transaction = _TipoPagoBl.Listar<TipoPagoViewModel>(request);
            // error is set before the state check, so the message is included on success too.
            var response = new ResponseDT() { error = transaction.Message };

            // A failure still returns JSON, with the message but no data, so the grid shows the
            // error instead of a failed request.
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-TIPO_PAGO_CREAR")]
        public ActionResult Crear()
        {
            // A new view model backs the create form, with no stored data loaded.
            CrearTipoPagoViewModel viewModel = new CrearTipoPagoViewModel();
            return PartialView(viewModel);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_PAGO_CREAR")]
        public ActionResult Crear(CrearTipoPagoViewModel model)
        {
            var response = new ResponseP();

            // Invalid input skips the business layer; the reply keeps the initial state and gets
            // only the fixed message.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _TipoPagoBl.Crear(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-TIPO_PAGO_EDITAR")]
        public ActionResult Editar(long id)
        {
            // A failed lookup ends with HTTP 500 and the business message as status description.
            var transaction = _TipoPagoBl.Consultar<EditarTipoPagoViewModel>(id);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            // as yields null when Result is not an EditarTipoPagoViewModel.
            EditarTipoPagoViewModel viewModel = transaction.Result as EditarTipoPagoViewModel;

            return PartialView(viewModel);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_PAGO_EDITAR")]
        public ActionResult Editar(EditarTipoPagoViewModel model)
        {
            var response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _TipoPagoBl.Editar(model);
                // state is true only for TransactionState.Ok, and the business message is passed
                // through either way.
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

    }
}
