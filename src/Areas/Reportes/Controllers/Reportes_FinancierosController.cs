/*
 * Serves the financial report pages of the Reportes area. Menu and InformeFacturacion render their
 * views with no model. UnoAUno, CuentasPorCobrar and CuentasPorPagar each build a UnoAUnoViewModel
 * with the same three option lists: work-order states, the companies offered for the session user,
 * and invoice years. Each business-layer call returns a Transaction, and its State is checked
 * before its Result is used.
 */
using System.Web.Mvc;
using System.Web.UI.WebControls;
using BL.Gestion;
using BL.Parametrizacion;
using BL.Produccion;
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;
using SelraVia.Areas.Produccion.Models;
using SelraVia.Areas.Reportes.Models;
using SelraVia.Areas.Trafico;
using SelraVia.Helpers;
using BL.Trafico;
using SelraVia.Areas.Trafico.Models;
using BL.HorasHombre;

namespace SelraVia.Areas.Reportes.Controllers
{
    /// <summary>
    /// Both filters run for every action in the class, and [Authorize] turns away requests from
    /// users who are not signed in.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class FinancierosController : Controller
    {
        public ActionResult Menu()
        {
            return View();
        }


        public ActionResult UnoAUno()
        {
            UnoAUnoViewModel model = new UnoAUnoViewModel();
            // This replaces the empty list the model's constructor created.
            model.ListaEstadoOrdenTrabajo = TraficoCustom.ListaOrdenTrabajoEstados;

            //Empresas
            var usuarioEmpresaBl = new UsuarioEmpresaBl(Sesion.GetSesionModel());
            // Both business objects are built from the current session model, and results come
            // back as SelectListItem so they bind directly to drop-downs.
            var result = usuarioEmpresaBl.ListarOpcionesPorUsuario<SelectListItem>();
            // On failure the action stops with HTTP 500, using the business layer's message as the
            // status description, and the years query is never made.
            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, result.Message);
            model.ListaEmpresas = result.Result;

            FacturaClienteBl testBl = new FacturaClienteBl(Sesion.GetSesionModel());
            // An error here also ends in HTTP 500, and the company list already loaded is
            // discarded.
            Transaction an = testBl.ConsultarListaAnios<SelectListItem>();
            if (an.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, an.Message);
            model.ListaAnios = an.Result;

            // The model reaches the view only when both queries succeed.
            return View(model);
        }

        public ActionResult CuentasPorCobrar()
        {
            // This action and CuentasPorPagar repeat UnoAUno step for step, so a change made to
            // one of the three is not picked up by the others.
            UnoAUnoViewModel model = new UnoAUnoViewModel();
            model.ListaEstadoOrdenTrabajo = TraficoCustom.ListaOrdenTrabajoEstados;

            //Empresas
            var usuarioEmpresaBl = new UsuarioEmpresaBl(Sesion.GetSesionModel());
            var result = usuarioEmpresaBl.ListarOpcionesPorUsuario<SelectListItem>();
            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, result.Message);
            model.ListaEmpresas = result.Result;

            FacturaClienteBl testBl = new FacturaClienteBl(Sesion.GetSesionModel());
            Transaction an = testBl.ConsultarListaAnios<SelectListItem>();
            if (an.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, an.Message);
            model.ListaAnios = an.Result;

            return View(model);
        }

        public ActionResult CuentasPorPagar()
        {
            UnoAUnoViewModel model = new UnoAUnoViewModel();
            model.ListaEstadoOrdenTrabajo = TraficoCustom.ListaOrdenTrabajoEstados;

            //Empresas
            var usuarioEmpresaBl = new UsuarioEmpresaBl(Sesion.GetSesionModel());
            var result = usuarioEmpresaBl.ListarOpcionesPorUsuario<SelectListItem>();
            if (result.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, result.Message);
            model.ListaEmpresas = result.Result;

            FacturaClienteBl testBl = new FacturaClienteBl(Sesion.GetSesionModel());
            Transaction an = testBl.ConsultarListaAnios<SelectListItem>();
            if (an.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, an.Message);
            model.ListaAnios = an.Result;

            return View(model);
        }

        public ActionResult InformeFacturacion()
        {
            // No model is passed, so this view gets none of the option lists above.
            return View();
        }

    }
}
