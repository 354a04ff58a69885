/*
 * Handles the listing, creation and editing of supplier tariff groups by passing each request to a
 * business-layer object created from the current session. GET actions return the full or partial
 * views. POST actions call the business layer and turn its Transaction result into JSON or into an
 * HTTP 500 error. Create and edit share one view model and one response pattern.
 */
using BL.Gestion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models.ProveedorGrupoTarifario;
using System.Web.Mvc;
using System.Web.UI.WebControls;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class ProveedorGrupoTarifarioController : Controller
    {
        private ProveedorGrupoTarifarioBl _grupoTarifarioBl;


        public ProveedorGrupoTarifarioController()
        {
            // The business object gets the session model when the controller is constructed, so
            // any session data it relies on must already be set by then.
            _grupoTarifarioBl = new ProveedorGrupoTarifarioBl(Sesion.GetSesionModel());
        }
        /// <summary>
        /// Vista del listado de grupos tarifario de proveedor de transporte
        /// </summary>
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        public ActionResult Listar(RequestDT request)
        {
            Transaction transaccion = _grupoTarifarioBl.Listar<ProveedorGrupoTarifarioViewModel>(request);
            // The error field is filled before the failure check. On failure, the 500 result
            // carries the same message and this response object is never sent.
            ResponseDT response = new ResponseDT { error = transaccion.Message };
            if (transaccion.State == TransactionState.Failed)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaccion.Message);
            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;
            // AllowGet only matters for GET requests, and this overload is POST-only.
            return Json(response, JsonRequestBehavior.AllowGet);
        }


        public ActionResult Crear()
        {
            return PartialView();
        }

        [HttpPost]
        public ActionResult Crear(RegistroProveedorGrupoTarifarioViewModel model)
        {
            ResponseP response = new ResponseP();
            // When validation fails, the business layer is never called and only the fixed message
            // is set.
            if (ModelState.IsValid)
            {
                Transaction transaccion = _grupoTarifarioBl.Crear(model);
                response.state = transaccion.State == TransactionState.Success;
                response.message = transaccion.Message;
            }
            else
            {
                response.message = "Debe diligenciar el formulario correctamente.";
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Editar(long id)
        {
            // The id goes into ViewBag, apart from the model, so the partial view can read it.
            ViewBag.Id = id;
            Transaction transaccion = _grupoTarifarioBl.ConsultarPorId<RegistroProveedorGrupoTarifarioViewModel>(id);
            if (transaccion.State == TransactionState.Failed)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, transaccion.Message);
            // The loaded record is passed as the model of the edit form.
            return PartialView(transaccion.Result);
            
        }

        [HttpPost]
        public ActionResult Editar(RegistroProveedorGrupoTarifarioViewModel model)
        {
            ResponseP response = new ResponseP();
            if (ModelState.IsValid)
            {
                Transaction transaccion = _grupoTarifarioBl.Editar(model);
                response.state = transaccion.State == TransactionState.Success;
                response.message = transaccion.Message;
            }
            else
            {
                response.message = "Debe diligenciar el formulario correctamente.";
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
