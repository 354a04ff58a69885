/*
 * Serves the screens for legal document types. A GET renders the list page, and a POST returns the
 * rows for its table as JSON. Create and edit each pair a GET, which returns a partial form, with
 * a POST, which validates and saves it. All record work goes through one business object that the
 * constructor builds from the session model. Both form GETs also load country options from a
 * separate country business object. Every POST answers with JSON instead of a view, so the calling
 * script decides what to show from the state and message it gets back.
 */
using BL.Parametrizacion;
using SelraVia.Areas.Parametrizacion.Models;
using PPE.Utils;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    /// <summary>
    /// Access needs both class-level attributes plus the permission key named on each action.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class TipoDocumentoLegalController : Controller
    {
        /// <summary>
        /// MVC builds a controller for each request, so this business object carries the session
        /// model of the request being served.
        /// </summary>
        private TipoDocumentoLegalBl _tipoDocumentoLegalBl;

        public TipoDocumentoLegalController()
        {
            _tipoDocumentoLegalBl = new TipoDocumentoLegalBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_LISTAR")]
        [HttpPost]
        public ActionResult Listar(RequestDT request)
        {
            // The error field is filled before the state check, so the table receives the business
            // layer's message whether the call failed or not.
            Transaction response = _tipoDocumentoLegalBl.Listar<TipoDocumentoLegalViewModel>(request);
            ResponseDT res = new ResponseDT()
            {
                error = response.Message
            };
            // On Error, recordsTotal and data stay unset and the client gets only the message.
            if (response.State == TransactionState.Error)
                return Json(res, JsonRequestBehavior.AllowGet);
            // Example: if the business layer reports RecordsTotal 57 and returns a page of 10
            // rows, the client gets recordsTotal 57 and those 10 rows in data.
            res.recordsTotal = response.RecordsTotal;
            res.data = response.Result;
            return Json(res, JsonRequestBehavior.AllowGet);
        }

        #region Crear
        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_CREAR")]
        public ActionResult Crear()
        {
            // Countries are loaded before the model exists. If loading fails, the action stops
            // with a 500 carrying that message rather than rendering a form without its country
            // list.
            PaisBl paisBl = new PaisBl(null);
            Transaction responsePais = paisBl.ListarOpciones<SelectListItem>();
            if (responsePais.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, responsePais.Message);

            CrearTipoDocumentoLegalViewModel model = new CrearTipoDocumentoLegalViewModel()
            {
                ListaPaises = responsePais.Result
            };
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_CREAR")]
        public ActionResult Crear(CrearTipoDocumentoLegalViewModel model)
        {
            ResponseP res = new ResponseP();

            // When binding or validation fails, the business layer is never called and state is
            // not assigned, so the client sees only this generic message.
            if (!ModelState.IsValid)
                res.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // The state is true only when the transaction comes back Ok; the business layer's
                // message is passed through either way.
                Transaction response = _tipoDocumentoLegalBl.Crear(model);
                res.state = response.State == TransactionState.Ok;
                res.message = response.Message;
            }

            return Json(res, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Editar
        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_EDITAR")]
        public ActionResult Editar(long id)
        {
            // The record is loaded first and the countries second, because the edit form needs
            // both. Either failure returns a 500 with the message from that step.
            Transaction response = _tipoDocumentoLegalBl.Consultar<EditarTipoDocumentoLegalViewModel>(id);
            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);

            EditarTipoDocumentoLegalViewModel model = response.Result as EditarTipoDocumentoLegalViewModel;

            PaisBl paisBl = new PaisBl(null);
            response = paisBl.ListarOpciones<SelectListItem>();
            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);
            // The country list is set on the loaded record's model, so the partial gets the stored
            // values and the options together.
            model.ListaPaises = response.Result;

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_DOCUMENTO_LEGAL_EDITAR")]
        public ActionResult Editar(EditarTipoDocumentoLegalViewModel model)
        {

            ResponseP res = new ResponseP();

            // This follows the same contract as the create POST: invalid input skips the save and
            // returns only the generic message.
            if (!ModelState.IsValid)
                res.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // The bound model is passed as posted; the business layer decides the outcome and
                // supplies the message.
                Transaction response = _tipoDocumentoLegalBl.Editar(model);
                res.state = response.State == TransactionState.Ok;
                res.message = response.Message;
            }

            return Json(res, JsonRequestBehavior.AllowGet);
        }
        #endregion

    }
}
