/*
 * Handles list, create and edit for regime types. One business object, created from the session
 * model in the constructor, serves every action. The list page gets its table rows from the POST
 * overload of Listar as JSON. The form GETs return partial views, an empty one for create and the
 * stored record for edit. Their POST partners validate the input and report the save result as a
 * JSON state and message.
 */
using BL.Parametrizacion;
using SelraVia.Areas.Parametrizacion.Models;
using PPE.Utils;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    /// <summary>
    /// Both attributes guard the whole controller, and each action also names its own permission
    /// key.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class TipoRegimenController : Controller
    {
        /// <summary>
        /// This field is built once for each controller instance and is shared by the action it
        /// serves.
        /// </summary>
        private TipoRegimenBl _TipoRegimenBl;

        public TipoRegimenController()
        {
            _TipoRegimenBl = new TipoRegimenBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-TIPO_REGIMEN_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HasPermission("PAR-TIPO_REGIMEN_LISTAR")]
        [HttpPost]
        public ActionResult Listar(RequestDT request)
        {
            // The error field is filled from the message before the outcome is known, so it is
            // sent in both cases.
            Transaction response = _TipoRegimenBl.Listar<TipoRegimenViewModel>(request);
            ResponseDT res = new ResponseDT()
            {
                error = response.Message
            };
            // If the call failed, the response carries the message only.
            if (response.State == TransactionState.Error)
                return Json(res, JsonRequestBehavior.AllowGet);
            // Example: RecordsTotal 30 with a page of 10 rows gives the client recordsTotal 30 and
            // 10 rows in data.
            res.recordsTotal = response.RecordsTotal;
            res.data = response.Result;
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        #region Crear
        [HasPermission("PAR-TIPO_REGIMEN_CREAR")]
        public ActionResult Crear()
        {
            // An empty model is enough for the create form; nothing is looked up.
            CrearTipoRegimenViewModel model = new CrearTipoRegimenViewModel();
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_REGIMEN_CREAR")]
        public ActionResult Crear(CrearTipoRegimenViewModel model)
        {
            ResponseP res = new ResponseP();

            // When the model fails validation, the business layer is not called and state is not
            // set.
            if (!ModelState.IsValid)
                res.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // Only an Ok transaction makes state true; the message is relayed unchanged.
                Transaction result = _TipoRegimenBl.Crear(model);
                res.state = result.State == TransactionState.Ok;
                res.message = result.Message;
            }

            return Json(res, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Editar
        [HasPermission("PAR-TIPO_REGIMEN_EDITAR")]
        public ActionResult Editar(long id)
        {
            // A failed lookup by id stops the request with a 500 that carries the business
            // message.
            Transaction response = _TipoRegimenBl.Consultar<EditarTipoRegimenViewModel>(id);
            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);

            // The fetched result is cast to the edit model and passed directly to the partial.
            EditarTipoRegimenViewModel model = response.Result as EditarTipoRegimenViewModel;

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_REGIMEN_EDITAR")]
        public ActionResult Editar(EditarTipoRegimenViewModel model)
        {

            ResponseP res = new ResponseP();

            if (!ModelState.IsValid)
                res.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // The edit call runs only on valid input, and its Ok state and message become the
                // JSON reply.
                Transaction result = _TipoRegimenBl.Editar(model);
                res.state = result.State == TransactionState.Ok;
                res.message = result.Message;
            }

            return Json(res, JsonRequestBehavior.AllowGet);
        }
        #endregion

    }
}
