/*
 * Handles the supplier screens: listing, creating, viewing and editing suppliers, changing their
 * state, linking them to companies, and linking them to services. Each action hands its input to a
 * business-layer class, mostly the shared `_proveedorBl`, and gets back a `Transaction` holding
 * `State`, `Message`, `Result` and sometimes `RecordsTotal`. Grid endpoints copy that into a
 * `ResponseDT`. Form posts reduce it to a `ResponseP` whose `state` is true only for `COMPLETE`.
 * Page actions either render a view or partial view with option lists, or return HTTP 500 carrying
 * the transaction message as soon as any call reports `ERROR`.
 */
using System.Web.Mvc;
using PPE.Utils;
using BL.Gestion;
using SelraVia.Areas.Gestion.Models;
using BL.Parametrizacion;

namespace SelraVia.Areas.Gestion.Controllers
{
    /// <summary>
    /// These class-level attributes apply to every action below, so actions without their own
    /// `HasPermission` are still covered by `AuthorizeP` and `Authorize`.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class ProveedorController : Controller
    {
        /// <summary>
        /// Created once in the constructor and used by every action of this controller instance
        /// that works on suppliers.
        /// </summary>
        private readonly ProveedorBl _proveedorBl;

        /// <summary>
        /// Only sets the two `ViewBag` sub-navigation values and returns the default view; it
        /// carries no `HasPermission` attribute.
        /// </summary>
        public ActionResult Menu()
        {
            ViewBag.SubNavbarGestion = true;
            ViewBag.SubNavbarGestionItemActive = "CLIENTE";

            return View();
        }

        public ProveedorController()
        {
            _proveedorBl = new ProveedorBl();
        }

        /// <summary>
        /// Returns the page with no rows; the rows are served by the POST overload of the same
        /// name.
        /// </summary>
        [HasPermission("GES-PROVEEDOR_LISTAR")]
        public ActionResult Listar()
        {
            ViewBag.SubNavbarGestion = true;
            ViewBag.SubNavbarGestionItemActive = "PROVEEDOR";

            return View();
        }

        [HttpPost]
        [HasPermission("GES-PROVEEDOR_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            // The `RequestDT` passed from the grid goes straight to the business layer, which
            // returns one page of rows plus the overall count.
            Transaction transaction = _proveedorBl.ConsultarProveedores<ListarProveedorViewModel>(request);

            // `error` is filled from `Message` whatever the outcome, so a successful response can
            // also carry a message.
            var response = new ResponseDT
            {
                error = transaction.Message
            };

            // On `ERROR`, `recordsTotal` and `data` keep their defaults and only `error` is
            // meaningful.
            if (transaction.State == TransactionState.ERROR)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-PROVEEDOR_CREAR")]
        public ActionResult Crear()
        {
            // The create form starts empty apart from the country list.
            var model = new CrearProveedorViewModel();

            var paisesBl = new PaisBl();
            var respPaises = paisesBl.ListarOpciones<SelectListItem>();

            model.ListaPaises = respPaises.Result;

            return View(model);
        }

        [HttpPost]
        [HasPermission("GES-PROVEEDOR_CREAR")]
        public ActionResult Crear(CrearProveedorViewModel model)
        {
            var respuesta = new ResponseP();

            // When validation fails, the business layer is never called and `state` keeps its
            // default value.
            if (!ModelState.IsValid)
                respuesta.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaccion = _proveedorBl.CrearProveedor(model);
                // Any state other than `COMPLETE`, including `ERROR`, yields `state` false.
                respuesta.state = transaccion.State == TransactionState.COMPLETE;
                respuesta.message = transaccion.Message;
            }

            return Json(respuesta, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Loads only companies in an active state for the association partial view. A failed
        /// lookup becomes a 500 with the message as the status description.
        /// </summary>
        public ActionResult Asociar()
        {
            var model = new AsociarEmpresaProveedorViewModel();

            var empresaBl = new EmpresaBl();
            Transaction respuestaTransaccion = empresaBl.ListarOpcionesPorEstadoActivo<SelectListItem>();

            if (respuestaTransaccion.State == TransactionState.ERROR)
                return new HttpStatusCodeResult(500, respuestaTransaccion.Message);

            model.ListaEmpresas = respuestaTransaccion.Result;

            return PartialView(model);
        }

        /// <summary>
        /// Same body as `Asociar`: builds the same model with the active-company list and renders
        /// its own partial view.
        /// </summary>
        public ActionResult CrearAsociacion()
        {
            var model = new AsociarEmpresaProveedorViewModel();

            var empresaBl = new EmpresaBl();
            Transaction respuestaTransaccion = empresaBl.ListarOpcionesPorEstadoActivo<SelectListItem>();

            if (respuestaTransaccion.State == TransactionState.ERROR)
                return new HttpStatusCodeResult(500, respuestaTransaccion.Message);

            model.ListaEmpresas = respuestaTransaccion.Result;

            return PartialView(model);
        }

        [HttpPost]
        [HasPermission("GES-PROVEEDOR_EDITAR")]
        public ActionResult CambiarEstado(long? id, bool estado)
        {
            // A request without an id gets 404 before the business layer is touched.
            if (!id.HasValue)
                return new HttpStatusCodeResult(404);

            var transaccion = _proveedorBl.CambiarEstadoProvedorPorId<CambiarEstadoProveedorViewModel>(id.Value, estado);

            // The cast is needed because both branches of the conditional must share one type. On
            // success the changed-state model is returned as JSON.
            return transaccion.State == TransactionState.ERROR
                ? (ActionResult)new HttpStatusCodeResult(500, transaccion.Message)
                : Json(transaccion.Result, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-PROVEEDOR_VER")]
        public ActionResult Ver(long id)
        {
            // Passes false as the second argument, where `Editar` passes true for the same lookup.
            var transaccion = _proveedorBl.ConsultarProveedorPorId<VerProveedorViewModel, AsociarEmpresaProveedorViewModel>(
                id, false);

            if (transaccion.State == TransactionState.ERROR)
                return new HttpStatusCodeResult(500, transaccion.Message);

            var model = transaccion.Result;

            return View(model);
        }

        /// <summary>
        /// Builds the edit form with cascading lists: country options always, then department
        /// options only for a positive `ParPaisId`, then city options only for a positive
        /// `ParDepartamentoId`. Each call that reports `ERROR` stops the action with a 500.
        /// </summary>
        [HasPermission("GES-PROVEEDOR_EDITAR")]
        public ActionResult Editar(long id)
        {
            var model = new EditarProveedorViewModel();

            Transaction transaccion = _proveedorBl.ConsultarProveedorPorId<EditarProveedorViewModel, AsociarEmpresaProveedorViewModel>(
                id, true);

            if (transaccion.State == TransactionState.ERROR)
                return new HttpStatusCodeResult(500, transaccion.Message);

            model = transaccion.Result;

            // Only the `State` of this lookup is checked here; its `Result` is not placed on the
            // model.
            transaccion = _proveedorBl.ConsultarListaTiposProveedores<SelectListItem>();

            if (transaccion.State == TransactionState.ERROR)
                return new HttpStatusCodeResult(500, transaccion.Message);

            var paisBl = new PaisBl();
            transaccion = paisBl.ListarOpciones<SelectListItem>();

            if (transaccion.State == TransactionState.ERROR)
                return new HttpStatusCodeResult(500, transaccion.Message);

            model.ListaPaises = transaccion.Result;

            // Example: a supplier with `ParPaisId` 0 gets a view with countries only. One with
            // `ParPaisId` 5 and `ParDepartamentoId` 0 also gets departments for country 5, but no
            // cities.
            if (model.ParPaisId <= 0)
                return View(model);

            var departamentoBl = new DepartamentoBl();
            transaccion = departamentoBl.ListarOpcionesPorPais<SelectListItem>(model.ParPaisId);

            if (transaccion.State == TransactionState.ERROR)
                return new HttpStatusCodeResult(500, transaccion.Message);

            model.ListaDepartamentos = transaccion.Result;

            if (model.ParDepartamentoId <= 0)
                return View(model);

            var ciudadBl = new CiudadBl();
            transaccion = ciudadBl.ListarOpcionesPorDepartamento<SelectListItem>(model.ParDepartamentoId);

            if (transaccion.State == TransactionState.ERROR)
                return new HttpStatusCodeResult(500, transaccion.Message);

            model.ListaCiudades = transaccion.Result;

            return View(model);

        }

        [HttpPost]
        [HasPermission("GES-PROVEEDOR_EDITAR")]
        public ActionResult Editar(EditarProveedorViewModel model)
        {
            var respuesta = new ResponseP();

            if (!ModelState.IsValid)
                respuesta.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaccion = _proveedorBl.EditarProveedor(model);
                respuesta.state = transaccion.State == TransactionState.COMPLETE;
                respuesta.message = transaccion.Message;
            }

            return Json(respuesta, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult CambiarEstadoAsociacion(CambiarEstadoAsociacionViewModel model)
        {
            var respuesta = new ResponseP();

            Transaction transaccion = _proveedorBl.CambiarEstadoAsociacion(model);

            respuesta.state = transaccion.State == TransactionState.COMPLETE;
            respuesta.message = transaccion.Message;

            return Json(respuesta, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarAsociacionEmpresasProveedor(long id, RequestDT request)
        {
            Transaction transaccion = _proveedorBl.ListarAsociacionEmpresasProveedor<AsociarEmpresaProveedorViewModel>(id, request);

            var respuesta = new ResponseDT
            {
                error = transaccion.Message
            };

            if (transaccion.State == TransactionState.ERROR)
                return Json(respuesta, JsonRequestBehavior.AllowGet);

            respuesta.recordsTotal = transaccion.RecordsTotal;
            respuesta.data = transaccion.Result;

            return Json(respuesta, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult CrearAsociacionEmpresaProveedor(AsociarEmpresaProveedorViewModel model)
        {
            var respuesta = new ResponseP();

            Transaction transaccion = _proveedorBl.CrearAsociacionEmpresaProveedor(model);

            respuesta.state = transaccion.State == TransactionState.COMPLETE;
            respuesta.message = transaccion.Message;

            return Json(respuesta, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Renders a partial view whose model holds nothing but the association id. The edit data
        /// arrives later through the POST of a similarly named action.
        /// </summary>
        public ActionResult EditarAsociacionEmpresasProveedor(long id)
        {
            var model = new EditarAsociacionEmpresaProveedor
            {
                AsociacionId = id
            };
            return PartialView(model);
        }

        [HttpPost]
        public ActionResult EditarAsociacionEmpresaProveedor(EditarAsociacionEmpresaProveedor model)
        {
            var respuesta = new ResponseP();

            Transaction transaccion = _proveedorBl.EditarAsociacionEmpresaProveedor(model);

            respuesta.state = transaccion.State == TransactionState.COMPLETE;
            respuesta.message = transaccion.Message;

            return Json(respuesta, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Both `id` and `nombre` are copied from the request into the model as given. The service
        /// option list is loaded separately, and a failure returns a 500.
        /// </summary>
        public ActionResult Servicios(long id, string nombre)
        {
            var model = new ServiciosViewModel
            {
                ProveedorId = id,
                Nombre = nombre
            };

            var respuestaTransaccion = _proveedorBl.ListarServicios<SelectListItem>();

            if (respuestaTransaccion.State == TransactionState.ERROR)
                return new HttpStatusCodeResult(500, respuestaTransaccion.Message);

            model.ListaServicios = respuestaTransaccion.Result;

            return PartialView(model);
        }

        [HttpPost]
        public ActionResult ListarServicios(long id, RequestDT request)
        {
            Transaction transaccion = _proveedorBl.ListarServicios<ListarServicioViewModel>(id, request);

            var respuesta = new ResponseDT
            {
                error = transaccion.Message
            };

            if (transaccion.State == TransactionState.ERROR)
                return Json(respuesta, JsonRequestBehavior.AllowGet);

            respuesta.recordsTotal = transaccion.RecordsTotal;
            respuesta.data = transaccion.Result;

            return Json(respuesta, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("GES-PROVEEDOR_EDITAR")]
        public ActionResult EliminarAsociacionServicio(long id)
        {
            Transaction transaccion = _proveedorBl.EliminarAsociacionServicio(id);

            var respuesta = new ResponseP();

            // On `ERROR` the response is returned before `message` is set, so it carries neither
            // the transaction message nor a true state.
            if (transaccion.State == TransactionState.ERROR)
                return Json(respuesta, JsonRequestBehavior.AllowGet);

            respuesta.state = transaccion.State == TransactionState.COMPLETE;
            respuesta.message = transaccion.Message;

            return Json(respuesta, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Has no `HttpPost` attribute, so the association can be created by any verb.
        /// </summary>
        public ActionResult CrearAsociacionServicio(long servicioId, long proveedorId)
        {
            Transaction transaccion = _proveedorBl.CrearAsociacionServicio(servicioId, proveedorId);

            // Here `message` is set before the state check, so an `ERROR` reply still carries the
            // message with `state` left at its default.
            var respuesta = new ResponseP { message = transaccion.Message };

            if (transaccion.State == TransactionState.ERROR)
                return Json(respuesta, JsonRequestBehavior.AllowGet);

            respuesta.state = transaccion.State == TransactionState.COMPLETE;

            return Json(respuesta, JsonRequestBehavior.AllowGet);
        }
    }
}
