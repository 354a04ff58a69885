/*
 * Serves the business-unit pages of a company: GET actions return a full or partial view, and POST
 * actions return JSON for a grid, the create and edit forms, and a dropdown. Business-unit data
 * comes from a UnidadDeNegocioBl built from the session model. The one exception is the list page,
 * which reads the company's name and logo through a new EmpresaBl. Grid POSTs answer with
 * ResponseDT (error, recordsTotal, data), and form and option POSTs answer with ResponseP (state,
 * message, data). Editing is a two-step call: it first reads the unit's stored state, then passes
 * a flag derived from it into the edit.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Collections.Generic;
using System.Web.Mvc;
using BL.Gestion;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class UnidadDeNegocioController : Controller
    {
        private UnidadDeNegocioBl _unidadDeNegocioBl;
        public UnidadDeNegocioController()
        {
            // The session model is read only here, at construction, so every action on this
            // controller instance uses that same session snapshot.
            _unidadDeNegocioBl = new UnidadDeNegocioBl(Sesion.GetSesionModel());
        }

        [HasPermission("GES-UNIDAD_NEGOCIO_LISTAR")]
        public ActionResult Listar(int id)
        {
            var empresaBl = new EmpresaBl();
            // The company lookup is asked to build the list view model directly, filled with the
            // company's name and logo.
            var result = empresaBl.ConsultarNombreLogo<ListarUnidadesDeNegocioViewModel>(id);
            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, result.Message);

            ListarUnidadesDeNegocioViewModel unidadesDeNegocio = result.Result as ListarUnidadesDeNegocioViewModel;
            // The route id is copied onto the model as EmpresaId after the cast, since the view
            // model comes from the company lookup.
            unidadesDeNegocio.EmpresaId = id;
            return View(unidadesDeNegocio);
        }

        [HttpPost, HasPermission("GES-UNIDAD_NEGOCIO_LISTAR")]
        public ActionResult Listar(long id, RequestDT request)
        {
            var result = _unidadDeNegocioBl.Listar<UnidadDeNegocioViewModel>(id, request);

            // The message is copied into error before the state is checked, so a successful
            // result's message also travels in error.
            var response = new ResponseDT { error = result.Message };
            // On failure the reply is still HTTP 200 JSON, with only error set and recordsTotal
            // and data left at their defaults.
            if (result.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = result.RecordsTotal;
            response.data = result.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-UNIDAD_NEGOCIO_MENU")]
        public ActionResult Menu(int id)
        {
            var result = _unidadDeNegocioBl.Consultar<UnidadDeNegocioViewModel>(id);
            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, result.Message);

            var unidadDeNegocio = result.Result;
            return View(unidadDeNegocio);
        }



        [HasPermission("GES-UNIDAD_NEGOCIO_CREAR")]
        public ActionResult Crear(long id)
        {
            CrearUnidadDeNegocioViewModel unidadDeNegocio = new CrearUnidadDeNegocioViewModel { EmpresaId = id };
            return PartialView(unidadDeNegocio);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-UNIDAD_NEGOCIO_CREAR")]
        public ActionResult Crear(CrearUnidadDeNegocioViewModel model)
        {
            // On an invalid form, state keeps its default of false and only the fixed message is
            // returned, so the business layer is never called.
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var result = _unidadDeNegocioBl.Crear(model);
                response.state = result.State == TransactionState.OK;
                response.message = result.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }




        [HasPermission("GES-UNIDAD_NEGOCIO_EDITAR")]
        public ActionResult Editar(long id)
        {
            var result = _unidadDeNegocioBl.Consultar<EditarUnidadDeNegocioViewModel>(id);
            var view = result.Result;
            return PartialView(view);
        }

        [HttpPost, ValidateAntiForgeryToken, HasPermission("GES-UNIDAD_NEGOCIO_EDITAR")]
        public ActionResult Editar(EditarUnidadDeNegocioViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // The unit's stored state is read first, returned as a SelectListItem whose Value
                // is compared below.
                var resultEstado = _unidadDeNegocioBl.ConsultarEstadoUnidadNegocio<SelectListItem>(model);
                // Setting the message before the state check means a failed lookup still returns
                // its message, with state left false and no edit attempted.
                response.message = resultEstado.Message;

                if (resultEstado.State == TransactionState.OK)
                {
                    // The flag is true only when the stored Value is "0" and the form sets Estado.
                    // For example, stored "0" with Estado true gives true; stored "1", or Estado
                    // false, gives false.
                    var estadoGrupo = resultEstado.Result.Value == "0" && model.Estado;

                    Transaction result = _unidadDeNegocioBl.Editar(model, estadoGrupo);
                    response.state = result.State == TransactionState.OK;
                    response.message = result.Message;
                }
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        public ActionResult ListarOpcionesPorEmpresa(long? id)
        {
            var response = new ResponseP();
            // A missing id skips the lookup and returns an empty ResponseP whose state is false.
            if (id != null)
            {
                var result = _unidadDeNegocioBl.ListarOpcionesPorEmpresa<SelectListItem>(id.Value);
                // The response is replaced as a whole, so message is not sent for this lookup.
                response = new ResponseP { state = result.State == TransactionState.OK, data = result.Result };
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarActivosPorEmpresas(RequestDT request, List<long> listaEmpresas)
        {
            var result = _unidadDeNegocioBl.ListarActivosPorEmpresas<UnidadNegocioActivoPorEmpresas>(request, listaEmpresas);
            var response = new ResponseDT { error = result.Message };
            // Unlike the Listar grid POST, a failure here returns HTTP 500 instead of JSON with
            // error set.
            if (result.State == TransactionState.Error) return new HttpStatusCodeResult(500, result.Message);

            response.data = result.Result;
            response.recordsTotal = result.RecordsTotal;
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
