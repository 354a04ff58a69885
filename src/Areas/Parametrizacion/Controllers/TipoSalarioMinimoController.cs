/*
 * Handles list, create and edit for minimum-wage types. All data access goes through one business
 * object created from the session model in the constructor. The list page's table posts to the
 * Listar overload and receives a total and rows as JSON. The create GET returns an empty partial
 * form, and the edit GET returns one filled from the stored record. The two save POSTs validate
 * the model, call the matching business method, and reply with a JSON state and message.
 */
using BL.Parametrizacion;
using SelraVia.Areas.Parametrizacion.Models;
using PPE.Utils;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    /// <summary>
    /// Both attributes cover all actions, and each action adds its own permission key.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class TipoSalarioMinimoController : Controller
    {
        /// <summary>
        /// The field is set once from the session model of the current request and used by every
        /// action that request runs.
        /// </summary>
        private TipoSalarioMinimoBl _tipoSalarioMinimoBl;

        public TipoSalarioMinimoController()
        {
            _tipoSalarioMinimoBl = new TipoSalarioMinimoBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-TIPO_SALARIO_MINIMO_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HasPermission("PAR-TIPO_SALARIO_MINIMO_LISTAR")]
        [HttpPost]
        public ActionResult Listar(RequestDT request)
        {
            // The error field takes the message before the state check, so it reaches the table on
            // both outcomes.
            Transaction response = _tipoSalarioMinimoBl.Listar<TipoSalarioMinimoViewModel>(request);
            ResponseDT res = new ResponseDT()
            {
                error = response.Message
            };
            // A failed listing sends back only the error text.
            if (response.State == TransactionState.Error)
                return Json(res, JsonRequestBehavior.AllowGet);
            // Example: RecordsTotal 12 with a page of 10 rows gives the client recordsTotal 12 and
            // the first 10 rows in data.
            res.recordsTotal = response.RecordsTotal;
            res.data = response.Result;
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        #region Crear
        [HasPermission("PAR-TIPO_SALARIO_MINIMO_CREAR")]
        public ActionResult Crear()
        {
            // A new empty model backs the create form, and no lookups are run.
            CrearTipoSalarioMinimoViewModel model = new CrearTipoSalarioMinimoViewModel();
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_SALARIO_MINIMO_CREAR")]
        public ActionResult Crear(CrearTipoSalarioMinimoViewModel model)
        {
            ResponseP res = new ResponseP();

            // Failing validation skips the save, leaves state unassigned and returns the generic
            // message.
            if (!ModelState.IsValid)
                res.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // The state is true only for an Ok transaction, and the business message is
                // relayed.
                Transaction result = _tipoSalarioMinimoBl.Crear(model);
                res.state = result.State == TransactionState.Ok;
                res.message = result.Message;
            }

            return Json(res, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Editar
        [HasPermission("PAR-TIPO_SALARIO_MINIMO_EDITAR")]
        public ActionResult Editar(long id)
        {
            // The stored record is fetched by id. An Error state yields a 500 carrying the
            // business message.
            Transaction response = _tipoSalarioMinimoBl.Consultar<EditarTipoSalarioMinimoViewModel>(id);
            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);

            // The result is cast to the edit model and handed straight to the partial view.
            EditarTipoSalarioMinimoViewModel model = response.Result as EditarTipoSalarioMinimoViewModel;

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_SALARIO_MINIMO_EDITAR")]
        public ActionResult Editar(EditarTipoSalarioMinimoViewModel model)
        {

            ResponseP res = new ResponseP();

            // The edit follows the create pattern: validate first, then call the business edit and
            // return its Ok state and message.
            if (!ModelState.IsValid)
                res.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                Transaction result = _tipoSalarioMinimoBl.Editar(model);
                res.state = result.State == TransactionState.Ok;
                res.message = result.Message;
            }

            return Json(res, JsonRequestBehavior.AllowGet);
        }
        #endregion

    }
}
