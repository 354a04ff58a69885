/*
 * Manages an employee's "novedades" through a list page, partial views for create and edit, and
 * JSON endpoints that save or delete. Each page needs the novelty type options from
 * TipoNovedadEmpleadoBl and returns a 500 when they cannot be loaded. The POST actions do not
 * render views: they return a ResponseP whose state is true only when the EmpleadoNovedadBl
 * transaction reports Success. Validation errors are flattened into that response's message.
 */
namespace SelraVia.Areas.Gestion.Controllers
{
    using System.Linq;
    using System.Web.Mvc;
    using BL.General;
    using BL.Gestion;
    using PPE.Utils;
    using Models;

    [AuthorizeP]
    [Authorize]
    public class EmpleadoNovedadController : Controller
    {
        private EmpleadoNovedadBl _empleadoNovedad;

        public EmpleadoNovedadController()
        {
            _empleadoNovedad = new EmpleadoNovedadBl();
        }

        [HasPermission("GES-EMPLEADO_NOVEDAD_LISTAR")]
        public ActionResult Listar(long id)
        {
            var model = new ListarEmpleadoNovedadViewModel()
            {
                EmpleadoId = id
            };

            // The type options are loaded here for the list page, before any rows are requested
            // through the POST overload.
            var tipoNovedadBl = new BL.Parametrizacion.TipoNovedadEmpleadoBl();
            var tr = tipoNovedadBl.ListarOpciones<SelectListItem>();
            if (tr.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, tr.Message);

            model.ListaTiposNovedad = tr.Result;
            return View(model);
        }

        [HttpPost]
        [HasPermission("GES-EMPLEADO_NOVEDAD_LISTAR")]
        public ActionResult Listar(long id , RequestDT request)
        {
            var tr =_empleadoNovedad.Listar<EmpleadoNovedadViewModel>(id, request);
            var response = new ResponseDT() { error = tr.Message };

            if (tr.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = tr.RecordsTotal;
            response.data = tr.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }


        [HasPermission("GES-EMPLEADO_NOVEDAD_CREAR")]
        public ActionResult Crear(long id)
        {
            var tipoNovedadBl = new BL.Parametrizacion.TipoNovedadEmpleadoBl();

            var trTipoNovedad = tipoNovedadBl.ListarOpciones<SelectListItem>();
            if (trTipoNovedad.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trTipoNovedad.Message);

            var model = new CrearEmpleadoNovedadViewModel()
            {
                EmpleadoId = id,
                ListaTiposNovedad = trTipoNovedad.Result
            };

            // Returned as a partial view, so the form is meant to be placed inside another page.
            return PartialView(model);
        }
        [HasPermission("GES-EMPLEADO_NOVEDAD_EDITAR")]
        public ActionResult Editar(long empleadoId, long novedadId)
        {
            var tipoNovedadBl = new BL.Parametrizacion.TipoNovedadEmpleadoBl();
            var model = new EditarEmpleadoNovedadViewModel()
            {
                Id = novedadId,
                EmpleadoId = empleadoId
            };

            // The lookup receives both ids through the view model, so the novelty is looked up
            // with its employee id as well.
            var tr = _empleadoNovedad.Consultar<EditarEmpleadoNovedadViewModel>(model);
            if (tr.State == TransactionState.Error)
                model = new EditarEmpleadoNovedadViewModel();
            else
                model = tr.Result;

            tr = tipoNovedadBl.ListarOpciones<SelectListItem>();
            if (tr.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, tr.Message);

            model.ListaTiposNovedad = tr.Result;
            // The ids are reassigned after the lookup so that they are kept even when the empty
            // fallback model replaced the loaded one.
            model.Id = novedadId;
            model.EmpleadoId = empleadoId;
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPLEADO_NOVEDAD_CREAR")]
        public ActionResult Crear(CrearEmpleadoNovedadViewModel model)
        {
            var response = new ResponseP();

            if (!ModelState.IsValid)
            {
                // Joins every model error after a prefix; errors "A" and "B" produce "Verificar el
                // formulario. A. B".
                response.message = $"Verificar el formulario. {string.Join(". ", ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage))}";
            }
            else
            {
                Transaction tr = _empleadoNovedad.Crear(model);
                // The state stays false on invalid input, since only a transaction with Success
                // sets it to true.
                response.state = tr.State == TransactionState.Success;
                response.message = tr.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPLEADO_NOVEDAD_EDITAR")]
        public ActionResult Editar(EditarEmpleadoNovedadViewModel model)
        {
            var response = new ResponseP();

            if (!ModelState.IsValid)
            {
                // Same flattening as in Crear, so both forms report validation failures in the
                // same format.
                response.message = $"Verificar el formulario. {string.Join(". ", ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage))}";
            }
            else
            {
                Transaction tr = _empleadoNovedad.Editar(model);
                response.state = tr.State == TransactionState.Success;
                response.message = tr.Message;
            }           
            return Json(response, JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPLEADO_NOVEDAD_ELIMINAR")]
        public ActionResult Eliminar(long id)
        {
            var response = new ResponseP();

            // Only the id is bound here, so this check fails only when binding that id produced a
            // model error.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var tr = _empleadoNovedad.Eliminar(id);
                response.message = tr.Message;
                response.state = tr.State == TransactionState.Success;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
