/*
 * Serves the Parametrizacion screens for departamentos: a list view, create and edit forms, and a
 * JSON option list filtered by country id. GET actions render a view or partial view, and the
 * create and edit forms get their country options from a PaisBl. POST actions pass the bound model
 * or list request to the DepartamentoBl built in the constructor, then turn its transaction State
 * and Message into JSON. If loading data for a form fails, the client gets HTTP 500 instead of the
 * partial view.
 */
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    /// <summary>
    /// Authorize is the standard MVC filter that requires an authenticated user. Both class
    /// attributes apply to every action below, including ListaOpcionesPorPais, which has no
    /// HasPermission of its own.
    /// </summary>
    [AuthorizeP]
    [Authorize]
	public class DepartamentoController : Controller
	{
		private DepartamentoBl _departamentoBl;

        public DepartamentoController()
        {
            // The business object is bound to whatever Sesion.GetSesionModel returns when the
            // controller is constructed, and every DepartamentoBl call in this class goes through
            // that one instance.
            _departamentoBl = new DepartamentoBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-DEPARTAMENTO_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        [HasPermission("PAR-DEPARTAMENTO_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            var transaction = _departamentoBl.Listar<DepartamentoViewModel>(request);
            // error is copied from Message even on success. On Error the JSON goes back with
            // recordsTotal and data unset and still with HTTP 200, so the client must check error.
            var response = new ResponseDT { error = transaction.Message };
            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-DEPARTAMENTO_CREAR")]
        public ActionResult Crear()
        {
            var paisBl = new PaisBl();
            var transaction = paisBl.ListarOpciones<SelectListItem>();

            // If the country list fails to load, the form is not rendered and the client gets HTTP
            // 500 with Message as the status description.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            var model = new CrearDepartamentoViewModel
            {
                ListaPaises = transaction.Result
            };
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-DEPARTAMENTO_CREAR")]
        public ActionResult Crear(CrearDepartamentoViewModel model)
        {
            var response = new ResponseP();
            // With an invalid model state the business layer is never called and state keeps
            // whatever ResponseP starts with, so only the message reports the failure.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _departamentoBl.Crear(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-DEPARTAMENTO_EDITAR")]
        public ActionResult Editar(long id)
        {

            var transaction = _departamentoBl.Consultar<EditarDepartamentoViewModel>(id);
            var model = new EditarDepartamentoViewModel();
            // The record is looked up before the country options, so a failed lookup returns 500
            // without calling PaisBl.
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

           model = transaction.Result;
            var PaisBl = new PaisBl();
            // transaction is reused for the option list. The model already holds the first Result,
            // so overwriting the variable loses nothing.
            transaction = PaisBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaPaises = transaction.Result;

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-DEPARTAMENTO_EDITAR")]
        public ActionResult Editar(EditarDepartamentoViewModel model)
        {
            var response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _departamentoBl.Editar(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListaOpcionesPorPais(long? id)
        {
            // A request without id gets 404 and never reaches ListarOpcionesPorPais.
            if (!id.HasValue) return new HttpStatusCodeResult(404);

            var transaction = _departamentoBl.ListarOpcionesPorPais<SelectListItem>((long)id);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            // Only the option list is serialised, with no ResponseP or ResponseDT wrapper around
            // it.
            return Json(transaction.Result, JsonRequestBehavior.AllowGet);
        }
    }
}
