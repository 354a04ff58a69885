using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
	[AuthorizeP]
	[Authorize]
	public class CajaCompensacionController : Controller
	{

		#region Variables

		private CajaCompensacionBl _cajaCompensacionBl;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor de la clase
		/// </summary>
		public CajaCompensacionController()
		{
			// The business layer is built with the session model read when the controller is
			// created. Every action below therefore runs against that session.
			_cajaCompensacionBl = new CajaCompensacionBl(Sesion.GetSesionModel());
		}

		#endregion

		#region Método - Listar

		/// <summary>
		/// Retorna la vista de la interfaz Listar
		/// </summary>
		[HasPermission("PAR-CAJA_COMPENSACION_LISTAR")]
		public ActionResult Listar() {
			return View();
		}

		/// <summary>
		/// Lista las cajas de compensación que se encuentran registradas en el sistema.
		/// </summary>
		/// <param name="request">Contiene la información de filtro establecidos por el usuario.</param>
		/// <returns>Un json con las cajas de compensación que se encuentran el sistema, y cumplen los filtros establecidos por el usuario.</returns>
		[HttpPost]
		[HasPermission("PAR-CAJA_COMPENSACION_LISTAR")]
		public ActionResult Listar(RequestDT request) {
			var respuesta = _cajaCompensacionBl.Listar<CajaCompensacionViewModel>(request);
			// The business message goes into the DataTables error field before the state check, so
			// a failed query still reaches the grid with its text.
			ResponseDT dataTable = new ResponseDT { error = respuesta.Message };
			if (respuesta.State == TransactionState.Error) {
				// A failure still returns HTTP 200, carrying only the error field with no records
				// or total. The client must read the error field, not the status code.
				return Json(dataTable, JsonRequestBehavior.AllowGet);
			}
			dataTable.recordsTotal = respuesta.RecordsTotal;
			dataTable.data = respuesta.Result;
			return Json(dataTable, JsonRequestBehavior.AllowGet);
		}

		#endregion

		#region Métodos - Crear

		/// <summary>
		/// Retorna la vista Crear
		/// </summary>
		/// <returns>Retorna la vista</returns>
		[HasPermission("PAR-CAJA_COMPENSACION_CREAR")]
		public ActionResult Crear() {
			PaisBl paisBl = new PaisBl();
			var respuestaPaises = paisBl.ListarOpciones<SelectListItem>();
			if (respuestaPaises.State == TransactionState.Error) {
				// The create form cannot be drawn without the country list, so a failure to load
				// it ends the request with a 500 and the business message.
				return new HttpStatusCodeResult(500, respuestaPaises.Message);
			}
			return PartialView(new CrearCajaCompensacionViewModel {
				ListaPaises = respuestaPaises.Result,
			});
		}

		/// <summary>
		/// Crea la caja de compensación
		/// </summary>
		/// <param name="model">Contiene la información de la caja de compensación.</param>
		/// <returns>Retorna un json, indicando si el proceso fue exitoso.</returns>
		[HttpPost]
		[ValidateAntiForgeryToken]
		[HasPermission("PAR-CAJA_COMPENSACION_CREAR")]
		public ActionResult Crear(CrearCajaCompensacionViewModel model) {
			ResponseP response = new ResponseP();

			// When validation fails the business layer is never called and response.state is not
			// set, so only the message reports the failure.
			if (!ModelState.IsValid) {
				response.message = "Debes diligenciar el formulario correctamente.";
			} else {
				var respuesta = _cajaCompensacionBl.Crear(model);
				response.state = respuesta.State == TransactionState.Ok;
				response.message = respuesta.Message;
			}
			// The result is always JSON with HTTP 200, whatever the outcome; callers decide
			// success from response.state.
			return Json(response, JsonRequestBehavior.AllowGet);
		}

		#endregion

		#region Métodos - Editar

		/// <summary>
		/// Retorna la vista editar
		/// </summary>
		[HasPermission("PAR-CAJA_COMPENSACION_EDITAR")]
		public ActionResult Editar(long id) {
			var respuesta = _cajaCompensacionBl.Consultar<EditarCajaCompensacionViewModel>(id);
			if (respuesta.State == TransactionState.Error) {
				return new HttpStatusCodeResult(500, respuesta.Message);
			}
			// The edit model is taken out before respuesta is reused for the country list on the
			// next call. Reordering these lines would lose it.
			EditarCajaCompensacionViewModel cajaCompensacionViewModel = respuesta.Result as EditarCajaCompensacionViewModel;
			PaisBl paisBl = new PaisBl();
			respuesta = paisBl.ListarOpciones<SelectListItem>();
			if (respuesta.State == TransactionState.Error) {
				return new HttpStatusCodeResult(500, respuesta.Message);
			}
			cajaCompensacionViewModel.ListaPaises = respuesta.Result;
			return PartialView(cajaCompensacionViewModel);
		}

		/// <summary>
		/// Actualiza la información de una caja de comepsnación.
		/// </summary>
		/// <param name="model">Contiene la información de la caja de compensación.</param>
		/// <returns>Retorna un json, indicando si el proceso fue exitoso.</returns>
		[HttpPost]
		[ValidateAntiForgeryToken]
		[HasPermission("PAR-CAJA_COMPENSACION_EDITAR")]
		public ActionResult Editar(EditarCajaCompensacionViewModel model) {
			ResponseP response = new ResponseP();

			if (!ModelState.IsValid) {
				response.message = "Debes diligenciar el formulario correctamente.";
			} else {
				var respuesta = _cajaCompensacionBl.Editar(model);
				response.state = respuesta.State == TransactionState.Ok;
				response.message = respuesta.Message;
			}
			return Json(response, JsonRequestBehavior.AllowGet);
		}

		#endregion

		#region - Metodo - Listar Opciones Cajas Compensacion Por País

		/// <summary>
		/// Lista las opciones de las cajas de compensación de un país
		/// </summary>
		/// <param name="id">contiene el identificador</param>
		/// <returns>Retorna un json con las opciones</returns>
		[HttpPost]
		public ActionResult ListarOpcionesPorPais(long id)
		{
			var respuesta = _cajaCompensacionBl.ListarOpcionesPorPais<SelectListItem>(id);

			// An error becomes a 500 with the business message. Otherwise the raw option list is
			// returned as a JSON array.
			return respuesta.State != TransactionState.Error ? 
				Json(respuesta.Result, JsonRequestBehavior.AllowGet) : 
				new HttpStatusCodeResult(500, respuesta.Message);
		}

		#endregion
	}
}
