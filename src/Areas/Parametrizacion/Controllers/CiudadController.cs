using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class CiudadController : Controller
    {

        #region Variables

        private CiudadBl _ciudadBl;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor de la clase
        /// </summary>
        public CiudadController() {
            // The business layer is built with the session model read when the controller is
            // created. Every action below runs against that session.
            _ciudadBl = new CiudadBl(Sesion.GetSesionModel());
        }

        #endregion

        #region Método - Listar

        /// <summary>
        /// Retorna la vista de la interfaz Listar
        /// </summary>
        [HasPermission("PAR-CIUDAD_LISTAR")]
        public ActionResult Listar() {
            return View();
        }

        /// <summary>
        /// Lista las ciudades que se encuentran registradas en el sistema.
        /// </summary>
        /// <param name="request">Contiene la información de filtro establecidos por el usuario.</param>
        /// <returns>Un json con los ciudades que se encuentran el sistema, y cumplen los filtros establecidos por el usuario.</returns>
        [HttpPost]
        [HasPermission("PAR-CIUDAD_LISTAR")]
        public ActionResult Listar(RequestDT request) {
            var respuesta = _ciudadBl.Listar<CiudadViewModel>(request);
            // The business message goes into the error field before the state check, so a failed
            // query still reaches the grid with its text.
            ResponseDT dataTable = new ResponseDT { error = respuesta.Message };
            if (respuesta.State == TransactionState.Error) {
                // A failure still returns HTTP 200, with no records or total. The client must read
                // the error field to notice it.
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
        [HasPermission("PAR-CIUDAD_CREAR")]
        public ActionResult Crear() {
            PaisBl paisBl = new PaisBl();
            var respuestaPaises = paisBl.ListarOpciones<SelectListItem>();
            if (respuestaPaises.State == TransactionState.Error) {
                // The create form needs the country list, so a failure to load it ends the request
                // with a 500.
                return new HttpStatusCodeResult(500, respuestaPaises.Message);
            }
            return PartialView(new CrearCiudadViewModel {
                ListaPaises = respuestaPaises.Result,
            });
        }

        /// <summary>
        /// Crea el ciudad
        /// </summary>
        /// <param name="model">Contiene la información de la ciudad.</param>
        /// <returns>Retorna un json, indicando si el proceso fue exitoso.</returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-CIUDAD_CREAR")]
        public ActionResult Crear(CrearCiudadViewModel model) {
            ResponseP response = new ResponseP();

            // When validation fails the business layer is never called and response.state is not
            // set; the message alone carries the failure.
            if (!ModelState.IsValid) {
                response.message = "Debes diligenciar el formulario correctamente.";
            } else {
                var respuesta = _ciudadBl.Crear(model);
                response.state = respuesta.State == TransactionState.Ok;
                response.message = respuesta.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region Métodos - Editar

        /// <summary>
        /// Retorna la vista editar
        /// </summary>
        [HasPermission("PAR-CIUDAD_EDITAR")]
        public ActionResult Editar(long id) {
            var respuesta = _ciudadBl.Consultar<EditarCiudadViewModel>(id);
            if (respuesta.State == TransactionState.Error) {
                return new HttpStatusCodeResult(500, respuesta.Message);
            }
            // The edit model is taken out here because respuesta is reassigned twice below. This
            // line must stay before those calls.
            EditarCiudadViewModel ciudadViewModel = respuesta.Result as EditarCiudadViewModel;
            PaisBl paisBl = new PaisBl();
            respuesta = paisBl.ListarOpciones<SelectListItem>();
            if (respuesta.State == TransactionState.Error) {
                return new HttpStatusCodeResult(500, respuesta.Message);
            }
            ciudadViewModel.ListaPaises = respuesta.Result;
            DepartamentoBl departamentoBl = new DepartamentoBl();
            // The department list is filtered by the city's stored PaisId, so it must run after
            // the edit model has been read. Each of the three loads aborts with a 500 on its own
            // error.
            respuesta = departamentoBl.ListarOpcionesPorPais<SelectListItem>(ciudadViewModel.PaisId);
            if (respuesta.State == TransactionState.Error) {
                return new HttpStatusCodeResult(500, respuesta.Message);
            }
            ciudadViewModel.ListaDepartamentos = respuesta.Result;
            return PartialView(ciudadViewModel);
        }

        /// <summary>
        /// Actualiza la información de una ciudad.
        /// </summary>
        /// <param name="model">Contiene la información de la ciudad.</param>
        /// <returns>Retorna un json, indicando si el proceso fue exitoso.</returns>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-CIUDAD_EDITAR")]
        public ActionResult Editar(EditarCiudadViewModel model) {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid) {
                response.message = "Debes diligenciar el formulario correctamente.";
            } else {
                var respuesta = _ciudadBl.Editar(model);
                response.state = respuesta.State == TransactionState.Ok;
                response.message = respuesta.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region - Metodo - Listar Opciones Ciudad Por Departamento

        /// <summary>
        /// Lista las opciones de las ciudades por departamento
        /// </summary>
        /// <param name="id">contiene el identificador</param>
        /// <returns>Retorna un json con las opciones</returns>
        [HttpPost]
        public ActionResult ListaOpcionesCiudadesPorDepartamento(long? id)
        {
            if (!id.HasValue)
            {
                // A request without an id is answered with 404 before the business layer is
                // called.
                return new HttpStatusCodeResult(404);
            }

            var respuesta = _ciudadBl.ListarOpcionesPorDepartamento<SelectListItem>(id.Value);
            // An error becomes a 500 with the business message. Otherwise the option list is
            // returned as a JSON array.
            return respuesta.State != TransactionState.Error ? Json(respuesta.Result, JsonRequestBehavior.AllowGet) : new HttpStatusCodeResult(500, respuesta.Message);
        }

        #endregion
    }
}
