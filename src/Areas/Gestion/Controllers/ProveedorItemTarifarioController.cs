/*
 * Serves the screens for listing, creating, editing and switching on or off the tariff items of
 * one supplier, and hands each request to a single ProveedorItemTarifarioBl. GET actions render
 * views or partial views, and POST actions answer in JSON. Listing takes a paging request
 * (RequestDT) and returns a ResponseDT with the total count and the page rows. Create, edit and
 * state changes return a ResponseP with a success flag and a message. Both form actions fill the
 * tariff-group and quantity-range option lists before rendering, and any failed lookup ends the
 * request with HTTP 500.
 */
using BL.Gestion;
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models.ProveedorItemTarifario;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    [Authorize]
    [AuthorizeP]
    public class ProveedorItemTarifarioController : Controller
    {
        /// <summary>
        /// Built once in the constructor from the current session model and shared by every action
        /// of this controller instance.
        /// </summary>
        private ProveedorItemTarifarioBl _proveedorItemTarifarioBl;

        public ProveedorItemTarifarioController()
        {
            _proveedorItemTarifarioBl = new ProveedorItemTarifarioBl(Sesion.GetSesionModel());
        }

        public ActionResult ListarProveedores()
        {
            return View();
        }

        [HttpGet]
        public ActionResult Listar(long id)
        {
            // Makes the supplier id from the route available to the view.
            ViewBag.ProveedorId = id;
            return View();
        }

        [HttpPost]
        public ActionResult Listar(RequestDT request, long id)
        {
            var transaccion = _proveedorItemTarifarioBl.Listar<ProveedorItemTarifarioViewModel>(id, request);
            // The error text is copied before the state check, so on success it still carries
            // whatever message the business layer returned.
            var response = new ResponseDT() { error = transaccion.Message };
            // On failure the client gets an HTTP 500 with the message instead of a ResponseDT, so
            // the response built above is discarded.
            if (transaccion.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaccion.Message);

            response.recordsTotal = transaccion.RecordsTotal;
            response.data = transaccion.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public ActionResult Crear(long idProveedor)
        {
            var model = new RegistroProveedorItemTarifarioViewModel
            {
                ProveedorId = idProveedor
            };

            ProveedorGrupoTarifarioBl proveedorGrupoTarifarioBl = new ProveedorGrupoTarifarioBl(null);
            // The result variable is reassigned by the second lookup below, so both ListarOpciones
            // calls must return the same transaction type.
            var transaccion = proveedorGrupoTarifarioBl.ListarOpciones<SelectListItem>();
            if (transaccion.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaccion.Message);
            model.GruposTarifarios = transaccion.Result;

            TipoRangoCantidadBl tipoRangoCantidadBl = new TipoRangoCantidadBl(null);
            transaccion = tipoRangoCantidadBl.ListarOpciones<SelectListItem>();
            if (transaccion.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaccion.Message);
            model.RangoCantidades = transaccion.Result;

            // Returned as a partial view, so it renders as a fragment without the layout.
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Crear(RegistroProveedorItemTarifarioViewModel model)
        {
            var response = new ResponseP();
            // On invalid input the business layer is not called and only the message is set,
            // leaving state at its default.
            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                var transaccion = _proveedorItemTarifarioBl.Crear(model);
                // Only TransactionState.Ok counts as success, so any other state is reported as a
                // failure.
                response.state = transaccion.State == TransactionState.Ok;
                response.message = transaccion.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public ActionResult Editar(long id)
        {
            // The model starts from the stored record, and the two option lists are added
            // afterwards because the record lookup does not fill them.
            var transaccion = _proveedorItemTarifarioBl.ConsultarPorId<RegistroProveedorItemTarifarioViewModel>(id);
            if (transaccion.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaccion.Message);

            RegistroProveedorItemTarifarioViewModel model = transaccion.Result;

            ProveedorGrupoTarifarioBl proveedorGrupoTarifarioBl = new ProveedorGrupoTarifarioBl(null);
            transaccion = proveedorGrupoTarifarioBl.ListarOpciones<SelectListItem>();
            if (transaccion.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaccion.Message);
            model.GruposTarifarios = transaccion.Result;

            TipoRangoCantidadBl tipoRangoCantidadBl = new TipoRangoCantidadBl(null);
            transaccion = tipoRangoCantidadBl.ListarOpciones<SelectListItem>();
            if (transaccion.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaccion.Message);
            model.RangoCantidades = transaccion.Result;

            return PartialView(model);
        }

        [HttpPost]
        public ActionResult Editar(RegistroProveedorItemTarifarioViewModel model)
        {
            var response = new ResponseP();
            // Mirrors Crear: invalid input skips the business layer and returns only the message.
            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                var transaccion = _proveedorItemTarifarioBl.Editar(model);
                response.state = transaccion.State == TransactionState.Ok;
                response.message = transaccion.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult ModificarEstado(long id, bool estado)
        {
            var response = new ResponseP();

            // The id and flag go straight to the business layer with no model validation step
            // here.
            var transaccion = _proveedorItemTarifarioBl.ModificarEstado(id, estado);
            response.state = transaccion.State == TransactionState.Ok;
            response.message = transaccion.Message;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
