/*
 * Serves the admin pages for document types: an empty list page, a JSON data endpoint for its
 * table, and create and edit forms loaded as partial views and posted back as JSON. Every action
 * calls the business object built in the constructor from the current session model, and each
 * action needs a named permission as well as an authenticated user. The GET and POST actions with
 * the same name pair up: the GET renders the form, and the POST validates it and reports the
 * business layer's result.
 */
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
	[AuthorizeP]
	[Authorize]
	public class TipoDocumentoController : Controller
	{
		/// <summary>
		/// Created once per controller instance, so each request works with the session model read
		/// at construction time.
		/// </summary>
		TipoDocumentoBl _tipoDocumentoBl;

		public TipoDocumentoController()
		{
			_tipoDocumentoBl = new TipoDocumentoBl(Sesion.GetSesionModel());
		}

		#region LISTAR

		[HasPermission("PAR-TIPO_DOCUMENTO_LISTAR")]
		public ActionResult Listar()
		{
			return View();
		}

		[HttpPost]
		[HasPermission("PAR-TIPO_DOCUMENTO_LISTAR")]
		public ActionResult Listar(RequestDT request)
		{
			// The request carries the table's paging and filter parameters, and the business layer
			// returns the total count and the rows for the page.
			var transaction = _tipoDocumentoBl.Listar<TipoDocumentoViewModel>(request);
			var response = new ResponseDT { error = transaction.Message };
			// On error the reply holds only the message, with no rows or count, so the table can
			// show it.
			if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

			response.recordsTotal = transaction.RecordsTotal;
			response.data = transaction.Result;
			return Json(response, JsonRequestBehavior.AllowGet);
		}
		#endregion

		#region CREAR

		#region VISTA

		[HasPermission("PAR-TIPO_DOCUMENTO_CREAR")]
		public ActionResult Crear()
		{
			return PartialView(new CrearTipoDocumentoViewModel());
		}
		#endregion

		#region PROCESO

		[HttpPost]
		[ValidateAntiForgeryToken]
		[HasPermission("PAR-TIPO_DOCUMENTO_CREAR")]
		public ActionResult Crear(CrearTipoDocumentoViewModel model)
		{
			var response = new ResponseP();
			// When model validation fails the business layer is never called and only this fixed
			// message goes back.
			if (!ModelState.IsValid) response.message = "Debes diligenciar el formulario correctamente.";
			else
			{
				var transaction = _tipoDocumentoBl.Crear(model);
				// state is true only when the transaction is Ok, and the business layer's message
				// is passed through in both cases.
				response.state = transaction.State == TransactionState.Ok;
				response.message = transaction.Message;
			}

			return Json(response, JsonRequestBehavior.AllowGet);
		}
		#endregion

		#endregion CREAR

		#region Editar

		#region VISTA

		[HasPermission("PAR-TIPO_DOCUMENTO_EDITAR")]
		public ActionResult Editar(long id)
		{
			var transaction = _tipoDocumentoBl.Consultar<EditarTipoDocumentoViewModel>(id);
			// A failed lookup becomes an HTTP 500 carrying the business message, not a partial
			// view.
			if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);
			// The as cast gives null if Result is of another type, and the view then gets a null
			// model.
			var result = transaction.Result as EditarTipoDocumentoViewModel;
			return PartialView(result);
		}
		#endregion

		#region PROCESO

		[HttpPost]
		[ValidateAntiForgeryToken]
		[HasPermission("PAR-TIPO_DOCUMENTO_EDITAR")]
		public ActionResult Editar(EditarTipoDocumentoViewModel model)
		{
			var response = new ResponseP();
			if (!ModelState.IsValid) response.message = "Debes diligenciar el formulario correctamente.";
			else
			{
				var transaction = _tipoDocumentoBl.Editar(model);
				response.state = transaction.State == TransactionState.Ok;
				response.message = transaction.Message;
			}

			return Json(response, JsonRequestBehavior.AllowGet);
		}
		#endregion

		#endregion Editar
	}
}
