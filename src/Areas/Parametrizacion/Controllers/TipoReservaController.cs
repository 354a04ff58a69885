/*
 * Handles list, create and edit for reservation types through one business object, which the
 * constructor builds from the session model. The POST overload of Listar answers the list page's
 * table with a total count and rows as JSON. The create GET renders an empty partial form, while
 * the edit GET fills its form from the stored record. Both save POSTs validate the model before
 * calling the business layer, then return a state and a message.
 */
using BL.Parametrizacion;
using SelraVia.Areas.Parametrizacion.Models;
using PPE.Utils;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    /// <summary>
    /// Every action needs both attributes and the permission key on its own declaration.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class TipoReservaController : Controller
    {
        /// <summary>
        /// The session context is fixed when the controller is built, which is once for each
        /// request.
        /// </summary>
        private TipoReservaBl _tipoReservaBl;

        public TipoReservaController()
        {
            _tipoReservaBl = new TipoReservaBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-TIPO_RESERVA_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HasPermission("PAR-TIPO_RESERVA_LISTAR")]
        [HttpPost]
        public ActionResult Listar(RequestDT request)
        {
            // The message goes into error first, so the client receives it whether the listing
            // worked or not.
            Transaction response = _tipoReservaBl.Listar<TipoReservaViewModel>(request);
            ResponseDT res = new ResponseDT()
            {
                error = response.Message
            };
            // On failure, the row count and data are left out of the reply.
            if (response.State == TransactionState.Error)
                return Json(res, JsonRequestBehavior.AllowGet);
            // Example: RecordsTotal 45 with a page of 15 rows gives the client recordsTotal 45 and
            // 15 rows in data.
            res.recordsTotal = response.RecordsTotal;
            res.data = response.Result;
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        #region Crear
        [HasPermission("PAR-TIPO_RESERVA_CREAR")]
        public ActionResult Crear()
        {
            // The create form starts from an empty model, with no data loaded.
            CrearTipoReservaViewModel model = new CrearTipoReservaViewModel();
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_RESERVA_CREAR")]
        public ActionResult Crear(CrearTipoReservaViewModel model)
        {
            ResponseP res = new ResponseP();

            // Invalid input returns the generic message without calling the business layer and
            // without assigning state.
            if (!ModelState.IsValid)
                res.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // The state reflects only whether the transaction is Ok; the business message is
                // returned as it is.
                Transaction result = _tipoReservaBl.Crear(model);
                res.state = result.State == TransactionState.Ok;
                res.message = result.Message;
            }

            return Json(res, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Editar
        [HasPermission("PAR-TIPO_RESERVA_EDITAR")]
        public ActionResult Editar(long id)
        {
            // The record is loaded by id, and an Error state returns a 500 with the message.
            Transaction response = _tipoReservaBl.Consultar<EditarTipoReservaViewModel>(id);
            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);

            // The cast result becomes the edit form's model with no extra loading.
            EditarTipoReservaViewModel model = response.Result as EditarTipoReservaViewModel;

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_RESERVA_EDITAR")]
        public ActionResult Editar(EditarTipoReservaViewModel model)
        {

            ResponseP res = new ResponseP();

            if (!ModelState.IsValid)
                res.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // This runs only after validation passes; its Ok state and message are sent back
                // as JSON.
                Transaction result = _tipoReservaBl.Editar(model);
                res.state = result.State == TransactionState.Ok;
                res.message = result.Message;
            }

            return Json(res, JsonRequestBehavior.AllowGet);
        }
        #endregion

    }
}
