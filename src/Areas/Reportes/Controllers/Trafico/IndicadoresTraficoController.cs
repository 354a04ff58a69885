/*
 * Serves the traffic indicators page and the JSON behind its charts. Index asks the user-company
 * service for options and puts them in the view model. Each POST action builds a reporting
 * business object from the session, passes its filters straight through, and wraps the rows as
 * data plus a state flag, or answers 500 with the business message on error. The filters grow from
 * action to action: company and dates, then OT state, then client, then adviser.
 */
using BL.Gestion;
using BL.Reportes;
using PPE.Utils;
using SelraVia.Areas.Reportes.Models;
using SelraVia.Helpers;
using SelraVia.Models;
using System.Web.Mvc;

namespace SelraVia.Areas.Reportes.Controllers.Trafico
{
    /// <summary>
    /// Both attributes run before every action; Authorize turns away unauthenticated users.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class IndicadoresTraficoController : Controller
    {
        // GET: Reportes/Trafico/IndicadoresTrafico
        public ActionResult Index()
        {
            IndicadoresTraficoViewModel model = new IndicadoresTraficoViewModel();
            // Built on the current session model, as every business object in this controller is.
            UsuarioEmpresaBl usuarioEmpresaBl = new UsuarioEmpresaBl(Sesion.GetSesionModel());
            Transaction response = usuarioEmpresaBl.ListarOpcionesPorUsuario<SelectListItem>();

            // On error the view is skipped and the response is status 500 with the service message
            // as its description.
            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);

            model.Empresas = response.Result;

            return View(model);
        }

        [HttpPost]
        public ActionResult PintaEmpresa(string empresaId,string FechaInicial, string FechaFinal)
        {
            // The two dates are passed on as raw strings; this action does not parse or check
            // them.
            IndicadoresTraficoBl biReportes = new IndicadoresTraficoBl(Sesion.GetSesionModel());
            // Rows use GraficaPie2ViewModel; every other chart action here uses
            // GraficaPie4ViewModel.
            Transaction response = biReportes.ListarOrdenesTrabajoPorEmpresas<GraficaPie2ViewModel>(empresaId, FechaInicial, FechaFinal);

            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);

            // Error has already returned, so state is true for Ok and false for any other state.
            ResponseP responseP = new ResponseP
            {
                data = response.Result,
                state = response.State == TransactionState.Ok
            };

            return Json(responseP, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarEstadosOt(string empresaId, string FechaInicial, string FechaFinal)
        {
            IndicadoresTraficoBl biReportes = new IndicadoresTraficoBl(Sesion.GetSesionModel());
            // Same three filters as PintaEmpresa, but a different business call and row shape.
            Transaction response = biReportes.ListarEstadosOtPorEmpresa<GraficaPie4ViewModel>(empresaId, FechaInicial, FechaFinal);

            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);

            ResponseP responseP = new ResponseP
            {
                data = response.Result,
                state = response.State == TransactionState.Ok
            };

            return Json(responseP, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarClientesEstadosOt(string empresaId, string estadoOt, string FechaInicial, string FechaFinal)
        {
            IndicadoresTraficoBl biReportes = new IndicadoresTraficoBl(Sesion.GetSesionModel());
            // Adds the chosen OT state to the company and date filters.
            Transaction response = biReportes.ListarClientesEstadosOt<GraficaPie4ViewModel>(empresaId, estadoOt, FechaInicial, FechaFinal);

            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);

            ResponseP responseP = new ResponseP
            {
                data = response.Result,
                state = response.State == TransactionState.Ok
            };

            return Json(responseP, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListaAsesoresPorCliente(string empresaId, string IdCliente, string FechaInicial, string FechaFinal, string estadoOt)
        {
            IndicadoresTraficoBl biReportes = new IndicadoresTraficoBl(Sesion.GetSesionModel());
            // All filters are strings, so swapping two arguments still compiles; keep the call
            // order in step with the business method's parameters.
            Transaction response = biReportes.ListaAsesoresPorCliente<GraficaPie4ViewModel>(empresaId, IdCliente, FechaInicial, FechaFinal, estadoOt);

            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);

            ResponseP responseP = new ResponseP
            {
                data = response.Result,
                state = response.State == TransactionState.Ok
            };

            return Json(responseP, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarOtPorAsesores(string empresaId, string IdAsesor, string FechaInicial, string FechaFinal, string estadoOt, string IdCliente)
        {
            IndicadoresTraficoBl biReportes = new IndicadoresTraficoBl(Sesion.GetSesionModel());
            // Adds the adviser id to the client, state, company and date filters; IdCliente comes
            // last here, unlike in the action above.
            Transaction response = biReportes.ListarOtPorAsesores<GraficaPie4ViewModel>(empresaId, IdAsesor, FechaInicial, FechaFinal, estadoOt, IdCliente);

            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);

            ResponseP responseP = new ResponseP
            {
                data = response.Result,
                state = response.State == TransactionState.Ok
            };

            return Json(responseP, JsonRequestBehavior.AllowGet);
        }
    }
}
