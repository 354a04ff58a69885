/*
 * Manages service providers through permission-checked actions. GET actions render the list view
 * and the create and edit partials. POST actions hand the table request or the validated form
 * model to a ProveedorServicioBl, which is built from the session model at construction and
 * reports back through a Transaction. List failures keep HTTP 200 and carry only the error
 * message. Load failures for editing become HTTP 500. Saves report success through
 * ResponseP.state, which is true only for an Ok transaction.
 */
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class ProveedorServicioController : Controller
    {
        private ProveedorServicioBl _ProveedorServicioBl;
        public ProveedorServicioController()
        {
            // The session model is captured when the controller is constructed and is passed to
            // every business call made through this field.
            _ProveedorServicioBl = new ProveedorServicioBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-PROVEEDOR_SERVICIO_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        [HasPermission("PAR-PROVEEDOR_SERVICIO_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            Transaction transaction = _ProveedorServicioBl.Listar<ProveedorServicioViewModel>(request);
            var response = new ResponseDT() { error = transaction.Message };
            // On error the JSON holds only the message; recordsTotal and data are left unset.
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            // The total comes from the transaction rather than from counting the returned rows.
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-PROVEEDOR_SERVICIO_CREAR")]
        public ActionResult Crear()
        {
            return PartialView();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-PROVEEDOR_SERVICIO_CREAR")]
        public ActionResult Crear(CrearProveedorServicioViewModel model)
        {
            ResponseP response = new ResponseP();
            // Invalid input never reaches the business layer, and state keeps its default value.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                Transaction trans = _ProveedorServicioBl.Crear(model);
                response.state = (trans.State == TransactionState.Ok);
                response.message = trans.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-PROVEEDOR_SERVICIO_EDITAR")]
        public ActionResult Editar(string id)
        {
            Transaction transaction = _ProveedorServicioBl.Consultar<EditarProveedorServicioViewModel>(id);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            // The as cast yields null when Result is not an EditarProveedorServicioViewModel, and
            // the partial then renders with no model.
            var trmCrear = transaction.Result as EditarProveedorServicioViewModel;
            return PartialView(trmCrear);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-PROVEEDOR_SERVICIO_EDITAR")]
        public ActionResult Editar(EditarProveedorServicioViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // Only an Ok transaction sets state to true; every other state reports failure
                // with the business message.
                var trans = _ProveedorServicioBl.Editar(model);
                response.state = (trans.State == TransactionState.Ok);
                response.message = trans.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
