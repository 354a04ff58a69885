/*
 * Mirrors the Indemnizacion controller step for step for Liquidacion records: the same list page,
 * server-side list, business-unit dropdown and partial generate form. It differs only in the
 * business class, the view models and the permission codes. The LiquidacionBl is built once per
 * controller with the session model from Sesion and is used only by the POST list.
 */
using BL.General;
using BL.Gestion;
using BL.Parametrizacion;
using SelraVia.Areas.Gestion.Models;

using PPE.Utils;

using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class LiquidacionController : Controller
    {
        /// <summary>
        /// Holds the LiquidacionBl built in the constructor; the other business classes are created
        /// inside each action.
        /// </summary>
        private LiquidacionBl _empleadoBl;

        public LiquidacionController()
        {
            _empleadoBl = new LiquidacionBl(Sesion.GetSesionModel());
        }

        #region Listar
        [HasPermissionAttribute("GES-LIQUIDACION_LISTAR")]
        public ActionResult Listar(long id)
        {
            EmpresaBl empresaBal = new EmpresaBl(null);
            // Asked for a ListarLiquidacionViewModel, which the as cast below takes back out of
            // Result before the remaining fields are filled.
            var result = empresaBal.ConsultarNombreLogo<ListarLiquidacionViewModel>(id);

            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, result.Message);

            var model = result.Result as ListarLiquidacionViewModel;
            model.EmpresaId = id;

            BL.Gestion.UnidadDeNegocioBl unidadDeNegocioBl = new BL.Gestion.UnidadDeNegocioBl(null);
            result = unidadDeNegocioBl.ListarOpcionesPorEmpresa<SelectListItem>(id);

            // Any failing lookup returns HTTP 500 with the business message instead of a page.
            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, result.Message);

            model.UnidadesNegocio = result.Result;

            TipoDocumentoBl tipoDocumentoBl = new TipoDocumentoBl();
            result = tipoDocumentoBl.ListarOpciones<SelectListItem>();

            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, result.Message);

            model.ListaTiposDocumento = result.Result;

            return View(model);
        }

        [HttpPost]
        [HasPermission("GES-LIQUIDACION_LISTAR")]
        public ActionResult Listar(long id, RequestDT request)
        {
            Transaction result = _empleadoBl.Listar<LiquidacionViewModel>(id, request);

            ResponseDT response = new ResponseDT
            {
                error = result.Message
            };

            // On Error the client gets only the message, and recordsTotal and data stay unset.
            if (result.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = result.RecordsTotal;
            response.data = result.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarOpcionesUnidadesNegocio(long id)
        {
            BL.Gestion.UnidadDeNegocioBl unidadDeNegocioBl = new BL.Gestion.UnidadDeNegocioBl(null);
            // Uses a new UnidadDeNegocioBl built with null rather than the session-bound field.
            var result = unidadDeNegocioBl.ListarOpcionesPorEmpresa<SelectListItem>(id);

            ResponseDT response = new ResponseDT
            {
                error = result.Message,
                state = false
            };

            // state starts false, so an error response can be told apart from a successful empty
            // list.
            if (result.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.data = result.Result;
            response.state = true;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Generar

        /// <summary>
        /// Renders as a partial view, so it carries no layout.
        /// </summary>
        [HasPermission("GES-LIQUIDACION_GENERAR")]
        public ActionResult Generar(long id)
        {
            GenerarLiquidacionViewModel model = new GenerarLiquidacionViewModel { EmpresaId = id };
            model.EmpresaId = id;

            // Loads only the business units the generate form offers.
            var result = new BL.Gestion.UnidadDeNegocioBl(null).ListarOpcionesPorEmpresa<SelectListItem>(id);

            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, result.Message);

            model.UnidadesNegocio = result.Result;

            return PartialView(model);
        }

        /// <summary>
        /// The GET form and this POST both require the LIQUIDACION_GENERAR code.
        /// </summary>
        [HttpPost]
        [HasPermission("GES-LIQUIDACION_GENERAR")]
        public ActionResult Generar(GenerarLiquidacionViewModel model)
        {

            ResponseDT response = new ResponseDT
            {
                error = "",
                state = false
            };
            response.data = new { };
            response.message = "Se generó correctemente";
            response.state = true;

            return Json(response, JsonRequestBehavior.AllowGet);

        }

        #endregion
    }
}
