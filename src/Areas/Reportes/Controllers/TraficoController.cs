/*
 * Serves report pages and their data for an MVC reports area. Page actions return their views with
 * no model. Each data action creates a new ApiTraficoBL, calls one of its report methods with the
 * request parameters, and checks the transaction state. An Error state becomes an HTTP 500
 * carrying the transaction message. Any other state serializes Result to JSON.
 */
using System.Web;
using System.Web.Mvc;
using BL.Reportes;
using PPE.Utils;

namespace SelraVia.Areas.Reportes.Controllers
{
    /// <summary>
    /// Both filters apply to every action here, so [Authorize] rejects unauthenticated requests
    /// before any page or report action runs.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class TraficoController : Controller
    {

        //menu
        public ActionResult Menu()
        {

            // No model is passed, so the view is resolved by action name within the Reportes area.
            return View();
        }

        public ActionResult ConsolidadoMisOrdenesTrabajo()
        {

            return View();
        }
        public ActionResult ConsolidadoOrdenTrabajoPorPersona()
        {
  
            return View();
        }
        public ActionResult ListaTareas()
        {
            return View();
        }
        public ActionResult EstadosPresupuestos()
        {
            return View();
        }

        /// <summary>
        /// The date strings are forwarded exactly as bound, with no parsing here, so a parameter
        /// missing from the request reaches the business layer as null.
        /// </summary>
        public object ReporteApi(string FechaInicio, string FechaFin)
        {
            var rBL = new ApiTraficoBL();
            var transaction = rBL.ReporteArtesFinales<object>(FechaInicio, FechaFin);

            // Only the Error state short-circuits; any other state falls through and serializes
            // Result, even if it is null.
            if (transaction.State == PPE.Utils.TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);
            dynamic result = transaction.Result;
            // AllowGet is required because MVC's JsonResult throws on GET requests otherwise.
            var data = Json(result, JsonRequestBehavior.AllowGet);
            // This lifts the serializer's default length cap so large report result sets don't
            // fail while being written.
            data.MaxJsonLength = int.MaxValue;



            return data;
        }
        public object ReporteArteFinal()
        {
            // The return type is object, but View() is still an ActionResult, so MVC renders it as
            // a normal view.
            return View();
        }

        public object ReporteTraficoFinal(string FechaInicio, string FechaFin)
        {
            var rBL = new ApiTraficoBL();
            var transaction = rBL.ReporteTraficoFinal<object>(FechaInicio, FechaFin);

            if (transaction.State == PPE.Utils.TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);
            dynamic result = transaction.Result;
            var data = Json(result, JsonRequestBehavior.AllowGet);
            data.MaxJsonLength = int.MaxValue;



            return data;
        }
        public object ReporteTrafico()
        {
            return View();
        }

        /// <summary>
        /// Takes a single Ot value instead of a date range and forwards it unchecked to
        /// ReporteTareaXOt.
        /// </summary>
        public object ReporteTareaOt(string Ot)
        {
            var rBL = new ApiTraficoBL();
            var transaction = rBL.ReporteTareaXOt<object>(Ot);

            if (transaction.State == PPE.Utils.TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);
            dynamic result = transaction.Result;
            var data = Json(result, JsonRequestBehavior.AllowGet);
            data.MaxJsonLength = int.MaxValue;

            return data;
        }

        /// <summary>
        /// ReporteOtBloqueo, ReporteOtBloqueoR and ReporteOtBloqueoRR share this exact flow and
        /// differ only in which business method they call.
        /// </summary>
        public object ReporteOtBloqueo(string FechaInicio, string FechaFin)
        {

            var rBL = new ApiTraficoBL();
            var transaction = rBL.ReporteOtBloqueo<object>(FechaInicio, FechaFin);

            if (transaction.State == PPE.Utils.TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);
            dynamic result = transaction.Result;
            var data = Json(result, JsonRequestBehavior.AllowGet);
            data.MaxJsonLength = int.MaxValue;

            return data;
        }

        public object ReporteOtBloqueoR(string FechaInicio, string FechaFin)
        {

            var rBL = new ApiTraficoBL();
            var transaction = rBL.ReporteOtBloqueoR<object>(FechaInicio, FechaFin);

            if (transaction.State == PPE.Utils.TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);
            dynamic result = transaction.Result;
            var data = Json(result, JsonRequestBehavior.AllowGet);
            data.MaxJsonLength = int.MaxValue;

            return data;
        }
        public object ReporteOtBloqueoRR(string FechaInicio, string FechaFin)
        {

            var rBL = new ApiTraficoBL();
            var transaction = rBL.ReporteOtBloqueoRR<object>(FechaInicio, FechaFin);

            if (transaction.State == PPE.Utils.TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);
            dynamic result = transaction.Result;
            var data = Json(result, JsonRequestBehavior.AllowGet);
            data.MaxJsonLength = int.MaxValue;

            return data;
        }

        /// <summary>
        /// Note that the business method's name is capitalized differently (ReporteOT) from this
        /// action's name.
        /// </summary>
        public object ReporteOt(string FechaInicio, string FechaFin)
        {
            var rBL = new ApiTraficoBL();
            var transaction = rBL.ReporteOT<object>(FechaInicio, FechaFin);

            if (transaction.State == PPE.Utils.TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);
            dynamic result = transaction.Result;
            var data = Json(result, JsonRequestBehavior.AllowGet);
            data.MaxJsonLength = int.MaxValue;

            return data;
        }

    }
}
