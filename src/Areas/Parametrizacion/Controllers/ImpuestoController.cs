/*
 * Handles tax maintenance: a list fed by POST, create and edit forms as partial views, and two
 * POST lookups by id that return JSON, one for a tax's percentage and one for the orderable taxes
 * of a country. The forms need two dropdowns, countries from PaisBl and tax types from
 * TipoImpuestoBl, loaded one after the other. The first load that fails ends the action with a 500
 * carrying its message. Unlike the other business objects here, its business object is built
 * without the session model.
 */
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class ImpuestoController : Controller
    {
        private ImpuestoBl _impuestoBl;

        public ImpuestoController()
        {
            _impuestoBl = new ImpuestoBl();
        }

        [HasPermission("PAR-IMPUESTO_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost, HasPermission("PAR-IMPUESTO_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            Transaction Transaction = _impuestoBl.Listar<ImpuestoViewModel>(request);
            // As in the other list actions, error holds the transaction message even on success,
            // and on failure recordsTotal and data are left unset.
            var response = new ResponseDT { error = Transaction.Message };
            if (Transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = Transaction.RecordsTotal;
            response.data = Transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-IMPUESTO_CREAR")]
        public ActionResult Crear()
        {
            var paisBl = new BL.Parametrizacion.PaisBl();
            var transaction = paisBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);
            var model = new CrearImpuestoViewModel
            {
                ListaPaises = transaction.Result,                
            };
            var tipoImpuestoBl = new BL.General.TipoImpuestoBl();
            // Reuses transaction after ListaPaises has already been copied into the model, so the
            // country result is not lost.
            transaction = tipoImpuestoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaTiposImpuesto = transaction.Result;
            return PartialView(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("PAR-IMPUESTO_CREAR")]
        public ActionResult Crear(CrearImpuestoViewModel model)
        {
            var response = new ResponseP();
            // Invalid input returns the generic message without calling Crear.
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            var transaction = _impuestoBl.Crear(model);
            response.state = transaction.State == TransactionState.Ok;
            response.message = transaction.Message;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-IMPUESTO_EDITAR")]
        public ActionResult Editar(long id)
        {
            // The edit model comes from Consultar first; both dropdowns are then attached to it,
            // countries before tax types.
            var transaction = _impuestoBl.Consultar<EditarImpuestoViewModel>(id);
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);
            var model = transaction.Result as EditarImpuestoViewModel;

            var paisBl = new BL.Parametrizacion.PaisBl();
            transaction = paisBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);

            model.ListaPaises = transaction.Result;

            var tipoImpuestoBl = new BL.General.TipoImpuestoBl();
            transaction = tipoImpuestoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaTiposImpuesto = transaction.Result;
            return PartialView(model);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("PAR-IMPUESTO_EDITAR")]
        public ActionResult Editar(EditarImpuestoViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
            {
                response.message = "Debes diligenciar el formulario correctamente.";
                return Json(response, JsonRequestBehavior.AllowGet);
            }
            var transaction = _impuestoBl.Editar(model);
            response.state = transaction.State == TransactionState.Ok;
            response.message = transaction.Message;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ConsultarPorcentajePorId(long? id)
        {
            // A missing id yields 404 before any lookup, and a failed lookup yields 500. On
            // success the raw result is serialized without a ResponseP wrapper.
            if (!id.HasValue) return new HttpStatusCodeResult(404);
            var transaction = _impuestoBl.ConsultarPorcentaje(id.Value);
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);
            return Json(transaction.Result, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarOpcionesOrdenablesPorPais(long? id)
        {
            // With no country id the reply is a JSON null rather than a ResponseP, so the caller
            // must handle both shapes.
            if (!id.HasValue) 
            { 
                return Json(null, JsonRequestBehavior.AllowGet); 
            }
            // GetValueOrDefault returns the same value as id.Value here because HasValue was
            // checked above.
            var transaction = _impuestoBl.ListarOpcionesOrdenablesPorPais<SelectListImpuestoOrdenable>(id.GetValueOrDefault());
            var response = new ResponseP { message = transaction.Message };
            // state becomes true only for Ok, but message and data are copied whatever the state,
            // so data may be present alongside a false state.
            if (transaction.State == TransactionState.Ok) response.state = true;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

    }
}
