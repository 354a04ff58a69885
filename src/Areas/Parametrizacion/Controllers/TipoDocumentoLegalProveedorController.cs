/*
 * Handles list, create and edit for the records managed by the provider legal document type
 * business object, which the constructor builds from the session model. The list page is a plain
 * view, and its table pulls rows through the POST overload of Listar as JSON. The create form
 * starts from an empty model, and the edit form starts from the stored record; neither loads extra
 * option lists. The save actions validate the bound model and then return a JSON state and message
 * for the calling script.
 */
using BL.Parametrizacion;
using SelraVia.Areas.Parametrizacion.Models;
using PPE.Utils;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    /// <summary>
    /// Both attributes apply to every action, and each action adds its own permission key on top.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class TipoDocumentoLegalProveedorController : Controller
    {
        /// <summary>
        /// This field is set once in the constructor, so every action in the request uses the same
        /// session context.
        /// </summary>
        private TipoDocumentoLegalProveedorBl _tipoDocumentoLegaProveedorlBl;

        public TipoDocumentoLegalProveedorController()
        {
            _tipoDocumentoLegaProveedorlBl = new TipoDocumentoLegalProveedorBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_PRVD_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_PRVD_LISTAR")]
        [HttpPost]
        public ActionResult Listar(RequestDT request)
        {
            // The message is copied into error before the state is checked, so it reaches the
            // client on success as well as on failure.
            Transaction response = _tipoDocumentoLegaProveedorlBl.Listar<TipoDocumentoLegalProveedorViewModel>(request);
            ResponseDT res = new ResponseDT()
            {
                error = response.Message
            };
            // A failed listing returns only the error, with no row count and no data.
            if (response.State == TransactionState.Error)
                return Json(res, JsonRequestBehavior.AllowGet);
            // Example: RecordsTotal 120 with a page of 25 rows gives the client recordsTotal 120
            // and those 25 rows.
            res.recordsTotal = response.RecordsTotal;
            res.data = response.Result;
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        #region Crear
        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_PRVD_CREAR")]
        public ActionResult Crear()
        {
            // A fresh model gives the partial form empty fields; nothing is read from storage.
            CrearTipoDocumentoLegalProveedorViewModel model = new CrearTipoDocumentoLegalProveedorViewModel();
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_PRVD_CREAR")]
        public ActionResult Crear(CrearTipoDocumentoLegalProveedorViewModel model)
        {
            ResponseP res = new ResponseP();

            // Invalid input never reaches the business layer, and state is left unassigned.
            if (!ModelState.IsValid)
                res.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                Transaction result = _tipoDocumentoLegaProveedorlBl.Crear(model);
                res.state = result.State == TransactionState.Ok;
                res.message = result.Message;
            }

            return Json(res, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Editar
        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_PRVD_EDITAR")]
        public ActionResult Editar(long id)
        {
            // A failed lookup becomes an HTTP 500 whose description is the business layer's
            // message.
            Transaction response = _tipoDocumentoLegaProveedorlBl.Consultar<EditarTipoDocumentoLegalProveedorViewModel>(id);
            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);

            // The result is cast to the edit model and rendered as it is, with no further loading.
            EditarTipoDocumentoLegalProveedorViewModel model = response.Result as EditarTipoDocumentoLegalProveedorViewModel;

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_PRVD_EDITAR")]
        public ActionResult Editar(EditarTipoDocumentoLegalProveedorViewModel model)
        {

            ResponseP res = new ResponseP();

            // On valid input the save result decides the outcome: state is true only for an Ok
            // transaction.
            if (!ModelState.IsValid)
                res.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                Transaction result = _tipoDocumentoLegaProveedorlBl.Editar(model);
                res.state = result.State == TransactionState.Ok;
                res.message = result.Message;
            }

            return Json(res, JsonRequestBehavior.AllowGet);
        }
        #endregion

    }
}
