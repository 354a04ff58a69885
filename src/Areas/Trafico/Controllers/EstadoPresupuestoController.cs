/*
 * Serves a budget-status report across companies. Listar fills the page's company selector through
 * ReporteTraficoBl for the signed-in user, and the two JSON actions chart and tabulate budget data
 * for a date range and the chosen company ids.
 */
using BL.Parametrizacion;
using BL.Trafico;
using PPE.Utils;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using SelraVia.Areas.Trafico.Models;
using Newtonsoft.Json;

namespace SelraVia.Areas.Trafico.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class EstadoPresupuestoController : Controller
    {
        EstadoPresupuestoBl _estadoPresupuestoBl;


        public EstadoPresupuestoController()
        {
            _estadoPresupuestoBl = new EstadoPresupuestoBl();
        }

        /// <summary>
        /// Builds its own ReporteTraficoBl for this single call; Result is produced as
        /// SelectListItem entries and stored in ListaEmpresas as returned.
        /// </summary>
        public ActionResult Listar()
        {
            Transaction _transaction;
            ReporteTraficoBl reporteTraficoBl = new ReporteTraficoBl();

            _transaction = reporteTraficoBl.ListaEmpresas<SelectListItem>(Sesion.GetId().Value);

            var lista = new EstadoPresupuestoViewModel();
            lista.ListaEmpresas = _transaction.Result;

            return View(lista);

        }

        /// <summary>
        /// Unlike ConsolidadoController, this action passes no session user id: the report is
        /// filtered only by the dates and the empresasId list bound from the request. Without
        /// [HttpPost] it accepts any verb, so AllowGet lets a GET receive the JSON.
        /// </summary>
        public ActionResult PieEmpresas(string fechaInicial, string fechaFinal, List<long> empresasId )
        {
            Transaction transaction = new Transaction();
            transaction = _estadoPresupuestoBl.ReporteEmpresas<GraficaPieEmpresaViewModel>(fechaInicial, fechaFinal, empresasId);

            ResponseCanvasPie response = new ResponseCanvasPie();
            response.type = "pie";
            response.dataPoints = transaction.Result;
            response.showInLegend = true;
            response.toolTipContent = "#percent %";
            response.legendText = "{indexLabel}";

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Takes the same filters as PieEmpresas plus the table request; only data and recordsTotal
        /// are set in the reply.
        /// </summary>
        public ActionResult TablaEmpresas(string fechaInicial, string fechaFinal, List<long> empresasId, RequestDT request)
        {
            Transaction transaction = new Transaction();
            transaction = _estadoPresupuestoBl.ReporteEmpresasTablas<TablaEmpresaPresupuestoViewModel>(fechaInicial, fechaFinal, empresasId, request);

            ResponseDT response = new ResponseDT();
            response.data = transaction.Result;
            response.recordsTotal = transaction.RecordsTotal;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
