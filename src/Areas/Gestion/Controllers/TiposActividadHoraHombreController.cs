/*
 * An MVC controller that serves the list, create and edit screens for activity-type man-hour
 * records. Data work goes to a TiposActividadHoraHombreBl instance built when the controller is
 * constructed. The GET create and edit actions load dropdown options from TipoActividadBl and
 * DepartamentoTraficoBl before rendering partial views. The POST actions check model state and
 * answer with JSON carrying a state flag and a message. A business-layer error while listing,
 * reading or loading options ends the request with HTTP 500 and the transaction message.
 */
using System.Web;
using System.Web.Mvc;
using BL.Gestion;
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class TiposActividadHoraHombreController : Controller
    {
        #region Atributos
        /// <summary>
        /// Every action on this controller instance uses this business object.
        /// </summary>
        TiposActividadHoraHombreBl _tiposActividades;
        #endregion
        #region Constructor
        public TiposActividadHoraHombreController()
        {
            // Built once per controller instance from whatever Sesion.GetSesionModel returns at
            // construction time.
            _tiposActividades = new TiposActividadHoraHombreBl(Sesion.GetSesionModel());
        }
        #endregion

        #region Vistas
        [HttpGet]
        [HasPermission("GES-TIPOS_ACTIVIDAD_HORAS_HOMBRE_LISTAR")]
        public ActionResult Listar()
        {
            return View();
        }
        #endregion
        #region Métodos
        [HttpPost]
        [HasPermission("GES-TIPOS_ACTIVIDAD_HORAS_HOMBRE_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            // The grid request is passed through unchanged, and each row is mapped to
            // TiposActividadHoraHombreViewModel.
            Transaction response = _tiposActividades.Listar<TiposActividadHoraHombreViewModel>(request);
            // The error field is set before the state check, so a successful response still
            // carries the transaction message.
            ResponseDT responseDT = new ResponseDT { error = response.Message };
            if (response.State == TransactionState.Error)
            {
                // On failure the client gets a bare status code with the message as its
                // description, not a JSON body.
                return new HttpStatusCodeResult(500, response.Message);
            }

            responseDT.recordsTotal = response.RecordsTotal;
            responseDT.data = response.Result;
            return Json(responseDT, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        [HasPermission("GES-TIPOS_ACTIVIDAD_HORAS_HOMBRE_CREAR")]
        public ActionResult Crear()
        {
            RegistroTiposActividadHoraHombreViewModel model = new RegistroTiposActividadHoraHombreViewModel();
            Transaction t;
            
            #region Combos
            // The option lists are loaded one after the other, and the first failure returns 500,
            // so a model with some lists missing is never rendered.
            TipoActividadBl tipoAcividad = new TipoActividadBl();
            t = tipoAcividad.ListarOpciones<SelectListItem>();
            if (t.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, t.Message);
            }
            model.TiposActividades = t.Result;
            DepartamentoTraficoBl departamentoTrafico = new DepartamentoTraficoBl();
            t = departamentoTrafico.ListarOpciones<SelectListItem>();
            if (t.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, t.Message);
            }
            model.DepartamentosTrafico = t.Result;
            #endregion Combos

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-TIPOS_ACTIVIDAD_HORAS_HOMBRE_CREAR")]
        public ActionResult Crear(RegistroTiposActividadHoraHombreViewModel model)
        {
            ResponseP response = new ResponseP();

            // When validation fails, the business layer is not called, and state keeps its
            // ResponseP default alongside a fixed message.
            if (ModelState.IsValid)
            {
                Transaction t = _tiposActividades.Crear(model);
                // Only TransactionState.Ok counts as success, and any other state reports false.
                response.state = t.State == TransactionState.Ok;
                response.message = t.Message;
            }
            else
            {
                response.message = "Debe diligenciar el formulario correctamente.";
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-TIPOS_ACTIVIDAD_HORAS_HOMBRE_EDITAR")]
        public ActionResult Editar(long id)
        {
            // The id reaches the view through ViewBag as well as through the model.
            ViewBag.Id = id;
            Transaction t = _tiposActividades.ConsultarPorId<RegistroTiposActividadHoraHombreViewModel>(id);
            if (t.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, t.Message);
            }

            // The model is dynamic so the option lists can be attached without a cast, and a
            // result type missing these properties fails only at runtime.
            dynamic model = t.Result;

            #region Combos
            // Repeats the option loading in the GET Crear, so a change to one should be matched in
            // the other.
            TipoActividadBl tipoAcividad = new TipoActividadBl();
            t = tipoAcividad.ListarOpciones<SelectListItem>();
            if (t.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, t.Message);
            }
            model.TiposActividades = t.Result;
            DepartamentoTraficoBl departamentoSolicitante = new DepartamentoTraficoBl();
            t = departamentoSolicitante.ListarOpciones<SelectListItem>();
            if (t.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, t.Message);
            }
            model.DepartamentosTrafico = t.Result;
            #endregion Combos

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-TIPOS_ACTIVIDAD_HORAS_HOMBRE_EDITAR")]
        public ActionResult Editar(RegistroTiposActividadHoraHombreViewModel model)
        {
            ResponseP response = new ResponseP();

            if (ModelState.IsValid)
            {
                // Follows the same validate-then-call pattern as the POST Crear.
                Transaction t = _tiposActividades.Editar(model);
                response.state = t.State == TransactionState.Ok;
                response.message = t.Message;
            }
            else
            {
                response.message = "Debe diligenciar el formulario correctamente.";
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        #endregion
    }
}
