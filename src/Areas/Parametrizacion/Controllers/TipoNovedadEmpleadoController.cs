/*
 * Handles list, create and edit for employee novelty types through one business object built from
 * the session model when the controller is created. The list page's table calls the POST overload
 * of Listar and gets the total count and rows as JSON. The create and edit GETs return partial
 * forms, empty for create and loaded from storage for edit. Their POST partners validate the
 * input, call the matching business method, and return only a state and a message.
 */
using BL.Parametrizacion;
using SelraVia.Areas.Parametrizacion.Models;
using PPE.Utils;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    /// <summary>
    /// Every action needs both attributes and also the permission key on the action itself.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class TipoNovedadEmpleadoController : Controller
    {
        /// <summary>
        /// The session model is read when the controller is built, once for each request.
        /// </summary>
        private TipoNovedadEmpleadoBl _tipoNovedadEmpleadoBl;

        public TipoNovedadEmpleadoController()
        {
            _tipoNovedadEmpleadoBl = new TipoNovedadEmpleadoBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-TIPO_NOVEDAD_EMPLEADO_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HasPermission("PAR-TIPO_NOVEDAD_EMPLEADO_LISTAR")]
        [HttpPost]
        public ActionResult Listar(RequestDT request)
        {
            // The error field always carries the business layer's message, even when the listing
            // succeeds.
            Transaction response = _tipoNovedadEmpleadoBl.Listar<TipoNovedadEmpleadoViewModel>(request);
            ResponseDT res = new ResponseDT()
            {
                error = response.Message
            };
            // When the listing fails, recordsTotal and data are not filled.
            if (response.State == TransactionState.Error)
                return Json(res, JsonRequestBehavior.AllowGet);
            // Example: a total of 8 records with all 8 returned gives the client recordsTotal 8
            // and 8 rows in data.
            res.recordsTotal = response.RecordsTotal;
            res.data = response.Result;
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        #region Crear
        [HasPermission("PAR-TIPO_NOVEDAD_EMPLEADO_CREAR")]
        public ActionResult Crear()
        {
            // The create form is rendered from an empty model, with no lookup lists.
            CrearTipoNovedadEmpleadoViewModel model = new CrearTipoNovedadEmpleadoViewModel();
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_NOVEDAD_EMPLEADO_CREAR")]
        public ActionResult Crear(CrearTipoNovedadEmpleadoViewModel model)
        {
            ResponseP res = new ResponseP();

            // When validation fails, the save is skipped and the client gets the generic message
            // with state unassigned.
            if (!ModelState.IsValid)
                res.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // The state is true only if the transaction is Ok; the message comes from the
                // business layer.
                Transaction result = _tipoNovedadEmpleadoBl.Crear(model);
                res.state = result.State == TransactionState.Ok;
                res.message = result.Message;
            }

            return Json(res, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Editar
        [HasPermission("PAR-TIPO_NOVEDAD_EMPLEADO_EDITAR")]
        public ActionResult Editar(long id)
        {
            // The record is fetched by id. An Error state ends the request with a 500 carrying the
            // message.
            Transaction response = _tipoNovedadEmpleadoBl.Consultar<EditarTipoNovedadEmpleadoViewModel>(id);
            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);

            // The edit partial is built straight from the fetched result cast to the edit model.
            EditarTipoNovedadEmpleadoViewModel model = response.Result as EditarTipoNovedadEmpleadoViewModel;

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_NOVEDAD_EMPLEADO_EDITAR")]
        public ActionResult Editar(EditarTipoNovedadEmpleadoViewModel model)
        {

            ResponseP res = new ResponseP();

            // This mirrors the create POST: validation first, and the business edit call only when
            // the model is valid.
            if (!ModelState.IsValid)
                res.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                Transaction result = _tipoNovedadEmpleadoBl.Editar(model);
                res.state = result.State == TransactionState.Ok;
                res.message = result.Message;
            }

            return Json(res, JsonRequestBehavior.AllowGet);
        }
        #endregion

    }
}
