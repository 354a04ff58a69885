/*
 * Serves the report pages for man-hours behind two authorization filters. Most actions only render
 * their view, while ReporteHorasHombreFinal asks the business layer for report data over a date
 * range and returns it as JSON for the pages to consume.
 */
using System;
using System.Web;
using System.Web.Mvc;
using PPE.Utils;

namespace SelraVia.Areas.Reportes.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class HorasHombreController : Controller
    {       

        public ActionResult Menu()
        {
            return View();
        }
        public ActionResult ConsolidadoMensual()
        {
            return View();
        }
        public ActionResult ConsolidadoMensualHorasPorUsuario()
        {
            return View();
        }          
        public Object ReporteHorasHombreFinal(String FechaInicio, String FechaFin)
        {
            var apiTraficoBl = new BL.Reportes.ApiTraficoBL(null);
            var tx = apiTraficoBl.ReporteHorasHombreFinal<object>(FechaInicio, FechaFin);

            // A failed transaction returns HTTP 500 with the transaction's message as the status
            // description, so callers receive no JSON body.
            if (tx.State == TransactionState.Failed)
                return new HttpStatusCodeResult(500, tx.Message);

            var data = tx.Result;
            // AllowGet is needed because MVC refuses to return JSON to GET requests by default.
            var jsonResult = Json(data, JsonRequestBehavior.AllowGet);
            // This lifts the serializer's default length cap, which would otherwise make large
            // results throw.
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;
        }        

        public Object ReporteActividadesDiariasxPersona()
        {
            return View();
        }
        public Object ReporteCostosActividadesxPersona()
        {
            return View();
        }        
        public Object ReporteHorasCostosxCliente()
        {
            return View();
        }
        public Object ReporteHorasCostosxOT()
        {
            return View();
        }
        public Object ReporteHorasCostosxPresupuesto()
        {
            return View();
        }        
        public Object ReporteHorasHombrexEmpresa()
        {
            return View();
        }
    }
}
