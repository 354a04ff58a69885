/*
 * Serves the activity-type screens. GET actions return the list view or partial forms, and POST
 * actions pass a grid request or a bound form model to the business object built in the
 * constructor, answering with JSON. The create and edit forms also load category options from a
 * separately created CategoriaActividadBl, so the form can offer a category selector. Each
 * business call returns a transaction whose State is checked. On the form pages a failure becomes
 * HTTP 500 carrying the transaction message, while on the POST actions a failure travels inside
 * the JSON body. A further POST returns activity-type options filtered by category.
 */
using BL.General;
using BL.Parametrizacion;
using System.Web;
using System.Web.Mvc;
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;

namespace SelraVia.Areas.Parametrizacion.Controllers {
    [AuthorizeP]
    [Authorize]
    public class TipoActividadController : Controller
    {
        /// <summary>
        /// Built once per controller instance from the session model, so every action of this
        /// instance works with the session captured at construction.
        /// </summary>
        private TipoActividadBl _tipoActividadBl;

        public TipoActividadController()
        {
            _tipoActividadBl = new TipoActividadBl(Sesion.GetSesionModel());
        }
        
        [HasPermission("PAR-TIPO_ACTIVIDAD_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        [HasPermission("PAR-TIPO_ACTIVIDAD_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            var transacction = _tipoActividadBl.Listar<TipoActividadViewModel>(request);
                var response = new ResponseDT() { error = transacction.Message };
                // On Error the JSON carries only error, with recordsTotal and data left unset; on
                // success error still holds whatever Message the transaction returned.
                if (transacction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
                response.recordsTotal = transacction.RecordsTotal;
                response.data = transacction.Result;
                return Json(response, JsonRequestBehavior.AllowGet);
        }
        
        [HasPermission("PAR-TIPO_ACTIVIDAD_CREAR")]
        public ActionResult Crear()
        {
            var _categoriaBl = new CategoriaActividadBl();
            var opciones = _categoriaBl.ListarOpciones<SelectListItem>();
            // Category options are loaded before the view model exists, so a failure here stops
            // the action before rendering and returns 500 with the business message as the status
            // description.
            if (opciones.State == TransactionState.Error) return new HttpStatusCodeResult(500, opciones.Message);
            var model = new CrearTipoActividadViewModel()
            {
                ListaCategorias = opciones.Result
            };
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_ACTIVIDAD_CREAR")]
        public ActionResult Crear(CrearTipoActividadViewModel model)
        {
            var response = new ResponseP();
            // An invalid form skips the business call entirely, so state keeps ResponseP's default
            // and only this fixed message goes back.
            if (!ModelState.IsValid) response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaccion = _tipoActividadBl.Crear(model);
                // state is true only for TransactionState.Ok; message is copied in both outcomes
                // so the client can show either the success or the failure text.
                response.state = transaccion.State == TransactionState.Ok;
                response.message = transaccion.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        
        [HasPermission("PAR-TIPO_ACTIVIDAD_EDITAR")]
        public ActionResult Editar(long id)
        {
            var transaccion = _tipoActividadBl.Consultar<EditarTipoActividadViewModel>(id);
            var viewmodel = new EditarTipoActividadViewModel();
            // The record is looked up first; if that fails, no category query is made and the
            // client gets 500.
            if (transaccion.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaccion.Message);
            viewmodel = transaccion.Result;
            var _categoriaBl = new CategoriaActividadBl();
            // The same transaction variable is reused for the category query, and its list is
            // attached to the loaded record so the edit form shows the stored values together with
            // the selector options.
            transaccion = _categoriaBl.ListarOpciones<SelectListItem>();
            if (transaccion.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaccion.Message);
            viewmodel.ListaCategorias = transaccion.Result;
            return PartialView(viewmodel);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_ACTIVIDAD_EDITAR")]
        public ActionResult Editar(EditarTipoActividadViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid) response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaccion = _tipoActividadBl.Editar(model);
                response.state = transaccion.State == TransactionState.Ok;
                response.message = transaccion.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Método que obtiene las opciones de tipos de actividad que pertenezcan a la categoría recibida
        /// </summary>
        /// <param name="id">Identificador de la categoria a la que pertenecen las opciones que se deben listar</param>
        /// <returns>Lista de opciones correspondientes a la categoría recibida</returns>
        [HttpPost]
        public ActionResult ListaOpcionesPorCategoria(long? id)
        {
            // A missing id answers 404 before the business layer is reached, because id.Value
            // below needs a value.
            if ( id == null ) return new HttpStatusCodeResult(404);
            var transaccion = _tipoActividadBl.ListarOpcionesPorCategoria<SelectListItem>(id.Value);
            if (transaccion.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaccion.Message);
            // On success the option list itself is the JSON body, with no wrapping object.
            return Json(transaccion.Result, JsonRequestBehavior.AllowGet);
        }
    }

}
