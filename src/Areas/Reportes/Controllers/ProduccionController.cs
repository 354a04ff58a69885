/*
 * Serves the production reports area of the site. The parameterless actions only render their
 * Razor view. The other actions answer with data: each builds a new ApiTraficoBL, calls one report
 * method on it with the request's parameters, and returns the result as JSON, or an HTTP 500 whose
 * description is the transaction message. No state is kept between requests, because every data
 * action creates its own ApiTraficoBL and the controller has no fields.
 */
using BL.Reportes;
using PPE.Utils;
using System.Web.Mvc;

namespace SelraVia.Areas.Reportes.Controllers
{
    /// <summary>
    /// Both filters are declared on the class, so they run before every action below, view or data.
    /// The standard Authorize filter turns away unauthenticated requests. Whatever AuthorizeP
    /// checks is defined in PPE.Utils, not here.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class ProduccionController : Controller
    {
        // GET: Reportes/Produccion/Menu
        public ActionResult Menu()
        {
            // View() with no name picks the view named after the action, here Menu, from this
            // controller's view folder in the Reportes area.
            return View();
        }


        /// <summary>
        /// Renders the page only; no report data is loaded here.
        /// </summary>
        public ActionResult EstadosPresupuestos()
        {
            return View();
        }



        /// <summary>
        /// Renders the page only; no report data is loaded here.
        /// </summary>
        public ActionResult RentabilidadPresupuestos()
        {
            return View();
        }


        /// <summary>
        /// Renders the page only; no report data is loaded here.
        /// </summary>
        public ActionResult ItemsPendientesOrdenacion()
        {
            return View();
        }


        /// <summary>
        /// Renders the page only. No data action in this controller carries this name; the
        /// pending-invoice data comes from the ReporteFacturasProveedorPendientesx... actions.
        /// </summary>
        public ActionResult FacturasPendientesPorLlegar()
        {
            return View();
        }

        /// <summary>
        /// Every data action follows the same steps as this one: new manager, one report call, an
        /// error check, then a JSON result. Declaring the return type as object lets one method
        /// hand back either a JsonResult or an HttpStatusCodeResult. Both are ActionResult types,
        /// so MVC executes them as usual.
        /// </summary>
        public object ReporteAnticipoLegalizacionFinal()
        {
            var manager = new ApiTraficoBL();

            // The type argument is object, so the controller gives the report rows no shape.
            // Whatever trans.Result holds is serialized as it is.
            var trans = manager.ReporteAnticipoLegalizaciones<object>();
            // Only TransactionState.Error is caught. Any other state falls through, and
            // trans.Result is serialized even if it is null or empty.
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            // Without AllowGet, MVC's JsonResult throws InvalidOperationException on a GET
            // request, and these actions are reached by plain GET.
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            // JsonResult uses JavaScriptSerializer, whose default length limit is about 2 MB of
            // text. A large report would then fail while serializing, so the limit is raised to
            // the maximum an int allows.
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }

        // GET: Reportes/Produccion/ReporteAnticipoLegalizacion
        public object ReporteAnticipoLegalizacion()
        {
            return View();
        }



        /// <summary>
        /// FechaInicio and FechaFin are forwarded as the raw strings from the query or form.
        /// Nothing here parses or checks them. A missing parameter binds to null and is passed on
        /// as null.
        /// </summary>
        public object ReporteFacturacionUnoAUnoFinal(string FechaInicio, string FechaFin)
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteFacturacionUnoAUno<object>(FechaInicio, FechaFin);
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }

        /// <summary>
        /// Same date-range call as above, but it asks for the supplier billing report.
        /// </summary>
        public object ReporteFacturacionProveedor(string FechaInicio, string FechaFin)
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteFacturacionProveedor<object>(FechaInicio, FechaFin);
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }

        // GET: Reportes/Produccion/ReporteFacturacionUnoAUno
        public object ReporteFacturacionUnoAUno()
        {
            return View();
        }

        /// <summary>
        /// Supplier view of budget states over a date range. Its view action,
        /// ReporteEstadosPresupuesto, renders without dates.
        /// </summary>
        public object ReporteEstadosPresupuestoProveedorFinal(string FechaInicio, string FechaFin)
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteEstadoPresupuestoProveedor<object>(FechaInicio, FechaFin);
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }

        /// <summary>
        /// Note the plural "Estados". This action calls ReporteEstadoPresupuesto, while
        /// ReporteEstadoPresupuestoFinal further down calls a different BL method,
        /// ReporteEstadoPresupuestoFinal. Check which route the page requests before you change
        /// either one.
        /// </summary>
        public object ReporteEstadosPresupuestoFinal(string FechaInicio, string FechaFin)
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteEstadoPresupuesto<object>(FechaInicio, FechaFin);
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }

        public object ReporteEstadosPresupuesto()
        {
            return View();
        }

        /// <summary>
        /// Takes no parameters, so the report covers whatever the BL method decides. The page
        /// cannot filter it.
        /// </summary>
        public object ReporteFacturasProveedorPendientesxAprobarFinal()
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteFacturasProveedorPendientesxAprobarFinal<object>();
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }

        public object ReporteFacturasProveedorPendientesxAprobar()
        {
            return View();
        }

        /// <summary>
        /// Parameterless report, like the pending-approval one above.
        /// </summary>
        public object ReporteFacturasProveedorPagadasFinal()
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteFacturasProveedorPagadasFinal<object>();
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }

        public object ReporteFacturasProveedorPagadas()
        {
            return View();
        }

        /// <summary>
        /// Parameterless report that feeds the PendientesxLlegar page.
        /// </summary>
        public object ReporteFacturasProveedorPendientesxLlegarFinal()
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteFacturasProveedorPendientesxLlegarFinal<object>();
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }

        public object ReporteFacturasProveedorPendientesxLlegar()
        {
            return View();
        }

        /// <summary>
        /// Parameterless report that feeds the PendientesxPagar page. A separate "Temporal" variant
        /// appears further down.
        /// </summary>
        public object ReporteFacturasProveedorPendientesxPagarFinal()
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteFacturasProveedorPendientesxPagarFinal<object>();
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;

        }

        public object ReporteFacturasProveedorPendientesxPagar()
        {
            return View();
        }

        /// <summary>
        /// Renders the receivables page. Its data comes from ReporteCuentasporCobrar, which has a
        /// different spelling.
        /// </summary>
        public object ReporteCuentaxCobrar()
        {
            return View();
        }

        /// <summary>
        /// Renders the payables page only; no data action in this controller carries a matching
        /// name.
        /// </summary>
        public object ReporteCuentaxPagar()
        {
            return View();
        }

        /// <summary>
        /// Singular "Estado": it calls ApiTraficoBL.ReporteEstadoPresupuestoFinal. Compare
        /// ReporteEstadosPresupuestoFinal above.
        /// </summary>
        public object ReporteEstadoPresupuestoFinal(string FechaInicio, string FechaFin)
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteEstadoPresupuestoFinal<object>(FechaInicio, FechaFin);
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }

        public object ReporteEstadoPresupuesto()
        {
            return View();
        }

        /// <summary>
        /// idPpto and version are non-nullable longs. If either is missing from the request, MVC's
        /// binder throws before the body runs, so the 500 branch below never sees that case. The
        /// action calls the BL's ReportePPTOExternoProveedorFinal, not a method named after the
        /// action.
        /// </summary>
        public object ReportePPTOFinal(long idPpto, long version)
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReportePPTOExternoProveedorFinal<object>(idPpto, version);
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }

        public object ReportePPTO()
        {
            return View();
        }

        /// <summary>
        /// Same required budget id and version as ReportePPTOFinal, but it asks for the internal
        /// report.
        /// </summary>
        public object ReportePPTOInternoFinal(long idPpto, long version)
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReportePPTOInternoFinal<object>(idPpto, version);
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }

        public object ReportePPTOInterno()
        {
            return View();
        }

        /// <summary>
        /// Another parameterless pending-to-pay report. It uses a separate BL method from
        /// ReporteFacturasProveedorPendientesxPagarFinal, and no view action is paired with it.
        /// </summary>
        public object ReporteFacturasProveedorPendientesxPagarTemporal()
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteFacturasProveedorPendientesxPagarTemporal<object>();
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;

        }

        /// <summary>
        /// The Ot string is passed through as received. A missing value reaches the BL as null.
        /// </summary>
        public object ReporteEstadosOtPPTOFinal(string Ot)
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteEstadoOtPPTO<object>(Ot);
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }


        /// <summary>
        /// The BL method here takes two type arguments, both object. The dates are forwarded the
        /// same way as in ReporteFacturacionUnoAUnoFinal, but to ReporteFacturacionUnoAUnoObjet.
        /// </summary>
        public object ReporteFacturaPptoObcFinal(string FechaInicio, string FechaFin)
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteFacturacionUnoAUnoObjet<object, object>(FechaInicio, FechaFin);
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }



        /// <summary>
        /// Parameterless; it calls the BL's ReporteAnticipoLegalizacionesDesembolsado.
        /// </summary>
        public object ReporteAnticipoLegalizacionReFinal()
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteAnticipoLegalizacionesDesembolsado<object>();
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }




        /// <summary>
        /// A date-filtered version of the advance and legalization data.
        /// ReporteAnticipoLegalizacionFinal takes no dates.
        /// </summary>
        public object ReporteAnticipoLegalizacionFinalObj(string FechaInicio, string FechaFin)
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteAnticipoLegalizacionesObjet<object>(FechaInicio, FechaFin);
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }

        /// <summary>
        /// Date-range call to the BL's ReporteFacturacionMes.
        /// </summary>
        public object ReporteFacturacionMesFinalObj(string FechaInicio, string FechaFin)
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteFacturacionMes<object>(FechaInicio, FechaFin);
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }

        /// <summary>
        /// Date-range call for billing grouped under the customer report.
        /// </summary>
        public object ReporteFacturacionCliente(string FechaInicio, string FechaFin)
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteFacturacionCliente<object>(FechaInicio, FechaFin);
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }

        /// <summary>
        /// Supplies data for the ReporteCuentaxCobrar page. The dates are passed through without
        /// checks.
        /// </summary>
        public object ReporteCuentasporCobrar(string FechaInicio, string FechaFin)
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteCuentasporCobrar<object>(FechaInicio, FechaFin);
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }

        /// <summary>
        /// Both ids are nullable, so either one can be left out of the request and reaches the BL
        /// as null instead of causing a binding error.
        /// </summary>
        public object ReporteHistoricoItems(long? idPresupuesto, long? proPresupuestoVersion)
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteHistoricoItems<object>(idPresupuesto, proPresupuestoVersion);
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }

        /// <summary>
        /// idPresupuesto is nullable, so a request without it still reaches the BL, with null.
        /// </summary>
        public object ReporteHistoricoPresupuestos(long? idPresupuesto)
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteHistoricoPresupuesto<object>(idPresupuesto);
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }




        /// <summary>
        /// Date-range billing report with no further filters. ReporteFacturacionListado below adds
        /// customer and group filters.
        /// </summary>
        public object ReporteFacturacion(string FechaInicio, string FechaFin)
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteFacturacion<object>(FechaInicio, FechaFin);
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }

        /// <summary>
        /// cliente and grupo are forwarded as received along with the dates. Any of the four
        /// strings may be null when it is absent from the request, and the BL receives them in this
        /// order.
        /// </summary>
        public object ReporteFacturacionListado(string FechaInicio, string FechaFin,string cliente,string grupo)
        {
            var manager = new ApiTraficoBL();

            var trans = manager.ReporteFacturacionListado<object>(FechaInicio, FechaFin,cliente,grupo);
            if (trans.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, trans.Message);

            var data = trans.Result;
            var ret = Json(data, JsonRequestBehavior.AllowGet);
            ret.MaxJsonLength = int.MaxValue;

            return ret;
        }
    }
}
