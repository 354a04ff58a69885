/*
 * Manages the areas of a business unit through one MVC controller: GET actions render a page or
 * partial form, and POST actions hand the posted data or paging request to `AreaBl` and turn its
 * transaction result into JSON or an HTTP status. Every action reads `State` and `Message` from
 * the returned transaction and treats only `Completed` (or, for listings, anything but `Error`) as
 * success. One `AreaBl` is created per controller instance and is shared by all actions.
 */
#region

using System.Web.Mvc;
using BL.Gestion;
using SelraVia.Areas.Gestion.Models;
using PPE.Utils;

#endregion

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class AreaController : Controller
    {
        /// <summary>
        /// Business-layer object created in the constructor and used by every action that reads or
        /// writes areas.
        /// </summary>
        private AreaBl _areaBl;

        public AreaController()
        {
            _areaBl = new AreaBl();
        }
        [HasPermission("GES-AREA_LISTAR")]
        public ActionResult Listar(long id)
        {
            ListarAreaViewModel model = new ListarAreaViewModel { UnidadNegocioId = id };
            return View(model);
        }

        [HasPermission("GES-AREA_LISTAR")]
        [HttpPost]
        public ActionResult Listar(long? id, RequestDT request)
        {
            // A missing id binds to null here, and the request gets a 404 before any business call
            // is made.
            if (id == null)
                return new HttpStatusCodeResult(404);

            var trans = _areaBl.Listar<AreaViewModel>(id.Value, request);
            // The error text is copied from the transaction before the state is checked, so
            // successful responses also carry its message.
            ResponseDT dt = new ResponseDT { error = trans.Message };

            // On error, only the error text goes back; `recordsTotal` and `data` are not filled.
            if (trans.State == TransactionState.Error)
                return Json(dt, JsonRequestBehavior.AllowGet);

            dt.recordsTotal = trans.RecordsTotal;
            dt.data = trans.Result;
            return Json(dt, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-AREA_CREAR")]
        public ActionResult Crear(long id)
        {
            var model = new CrearAreaViewModel { UnidadNegocioId = id };
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-AREA_CREAR")]
        public ActionResult Crear(CrearAreaViewModel model)
        {
            ResponseP response = new ResponseP();

            // On an invalid form, `state` is not set and keeps whatever value a new `ResponseP`
            // holds.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var trans = _areaBl.Crear(model);
                // Any state other than `Completed` is reported to the client as a failure.
                response.state = trans.State == TransactionState.Completed;
                response.message = trans.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-AREA_EDITAR")]
        public ActionResult Editar(long id)
        {
            var trans = _areaBl.Consultar<EditarAreaViewModel>(id);

            // A failed lookup becomes a 500 whose status description is the business-layer
            // message.
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var model = trans.Result;
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-AREA_EDITAR")]
        public ActionResult Editar(EditarAreaViewModel model)
        {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var trans = _areaBl.Editar(model);
                response.state = trans.State == TransactionState.Completed;
                response.message = trans.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarOpciones(int id)
        {
            // The option list is returned as bare JSON rather than inside a response wrapper;
            // errors surface only as a 500.
            var trans = _areaBl.ListarOpciones<SelectListItem>(id);
            ResponseDT dt = new ResponseDT { error = trans.Message };

            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, dt.error);

            return Json(trans.Result, JsonRequestBehavior.AllowGet);
        }
    }
}
