/*
 * Backs a directory screen: the GET action assembles filter dropdowns, the POST list action
 * returns paged rows, and two POST helpers return options for dependent dropdowns keyed by a
 * parent id. Each call goes through a business-layer class and is judged by its Transaction State.
 * Unlike the other controllers in this set, only the standard Authorize attribute guards it, and a
 * failed directory list yields HTTP 500 rather than JSON.
 */
using BL.Gestion;
using SelraVia.Areas.Gestion.Models;

using PPE.Utils;

using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    [Authorize]
    public class EmpresaDirectorioController : Controller
    {
        private BL.Gestion.EmpresaDirectorioBl _directorio;

        public EmpresaDirectorioController()
        {
            _directorio = new BL.Gestion.EmpresaDirectorioBl();
        }

        #region Listar
        [HttpGet]
        public ActionResult Listar()
        {
            var model = new ListarEmpresaDirectorioViewModel();

            // Both option sources are loaded before rendering, and either failing stops the
            // request with a 500 carrying the business message.
            BL.Gestion.EmpresaBl empresaBl = new BL.Gestion.EmpresaBl(null);
            BL.Gestion.CargoBl cargoBl = new BL.Gestion.CargoBl();

            var result = cargoBl.ListarOpciones<SelectListItem>();

            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, result.Message);

            model.Cargos = result.Result;

            // result is reused, so the first list must be copied into model.Cargos before this
            // call replaces it.
            result = empresaBl.ListarOpcionesPorEstadoActivo<SelectListItem>();

            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, result.Message);

            model.Empresas = result.Result;

            return View(model);
        }

        [HttpPost]
        public ActionResult Listar(RequestDT request)
        {
            Transaction result = _directorio.Listar<EmpresaDirectorioViewModel>(request);

            ResponseDT response = new ResponseDT
            {
                error = result.Message
            };

            // The ResponseDT built above is discarded on this path, so the client sees a status
            // code, not JSON.
            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, result.Message);

            response.recordsTotal = result.RecordsTotal;
            response.data = result.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarOpcionesUnidadesNegocio(long id)
        {
            BL.Gestion.UnidadDeNegocioBl unidadDeNegocioBl = new BL.Gestion.UnidadDeNegocioBl(null);
            var result = unidadDeNegocioBl.ListarOpcionesPorEmpresa<SelectListItem>(id);

            ResponseDT response = new ResponseDT
            {
                error = result.Message,
                state = false
            };

            if (result.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.data = result.Result;
            response.state = true;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarOpcionesAreas(long id)
        {
            BL.Gestion.AreaBl areaBl = new BL.Gestion.AreaBl();
            var result = areaBl.ListarOpciones<SelectListItem>(id);

            // state is not set here, so on failure it keeps whatever default ResponseDT gives it;
            // it becomes true only on success.
            ResponseDT response = new ResponseDT
            {
                error = result.Message,
            };

            if (result.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.data = result.Result;
            response.state = true;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
