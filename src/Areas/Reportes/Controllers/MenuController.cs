/*
 * Renders the reports menu view and exposes General, which fetches a report by Id and date range
 * from the business layer. It answers with HTTP 500 and the message on failure, and with JSON
 * otherwise.
 */
using System;
using PPE.Utils;
using System.Web.Mvc;

namespace SelraVia.Areas.Reportes.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class MenuController : Controller
    {
        public ActionResult Index()
        {
            return View();
        }

        public object General(int Id, string FechaInicio, string FechaFin)
        {            
            var apiTraficoBl = new BL.Reportes.ApiTraficoBL(null);
            var tx = apiTraficoBl.ReporteGeneral<object>(Id, FechaInicio, FechaFin);

            if (tx.State == TransactionState.Failed)
                return new HttpStatusCodeResult(500, tx.Message);

            var data = tx.Result;            

            var jsonResult = Json(data, JsonRequestBehavior.AllowGet);
            // Without this, large report results would exceed the default JSON length limit.
            jsonResult.MaxJsonLength = int.MaxValue;
            return jsonResult;            
        }
    }
}
