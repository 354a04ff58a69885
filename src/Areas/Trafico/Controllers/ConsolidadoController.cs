/*
 * Serves a consolidated reporting screen for the signed-in user. Listar renders the main page,
 * several actions return partial views whose model carries only an id, and the remaining actions
 * answer with JSON. Each JSON action takes a date range as raw strings, and sometimes a client id
 * or a table request. It passes them with the session user id to one ConsolidadoBl method and
 * copies the returned Transaction into either a pie-chart payload or a table payload. Requests
 * share no state beyond the business object the controller creates for itself.
 */
using System.Web;
using System.Web.Mvc;
using BL.Parametrizacion;
using PPE.Utils;
using BL.Trafico;
using SelraVia.Areas.Trafico.Models;
using Newtonsoft.Json;

namespace SelraVia.Areas.Trafico.Controllers
{
    /// <summary>
    /// [Authorize] turns away unauthenticated requests before any action body runs, so
    /// Sesion.GetId() is only reached for a signed-in user; AuthorizeP is applied on top of it.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class ConsolidadoController : Controller
    {
        /// <summary>
        /// Created once in the constructor and reused by every action of the same controller
        /// instance; with the default MVC controller factory a new controller, and so a new
        /// business object, is built for each request.
        /// </summary>
        private ConsolidadoBl _consolidadoBl;


        public ConsolidadoController()
        {
            _consolidadoBl = new ConsolidadoBl();
        }

        /// <summary>
        /// This is the only action here that checks Transaction.State: an Error result becomes an
        /// HTTP 500 whose status description is the business message. Otherwise Result, produced
        /// for ConsolidadoViewModel, is handed to the view as its model.
        /// </summary>
        public ActionResult Listar()
        {
            Transaction transaction = _consolidadoBl.DatosUsuario<ConsolidadoViewModel>(Sesion.GetId().Value);

            if (transaction.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, transaction.Message);
            }

            var lista = transaction.Result;

            return View(lista);

        }


        /// <summary>
        /// Result becomes dataPoints exactly as returned. The fixed fields set the chart type and
        /// legend display, and the tooltip and legend templates are sent as literal strings that
        /// the server does not expand. Every pie action below repeats this same block, so a change
        /// to the chart format must be made in each one. AllowGet has no effect here, because
        /// [HttpPost] already limits the action to POST.
        /// </summary>
        [HttpPost]
        public ActionResult PieOtCreada(string fechaInicial, string fechaFinal)
        {
            Transaction transaction = new Transaction();
            transaction = _consolidadoBl.ReporteOtCreada<OtsCreadadPieViewModel>(fechaInicial, fechaFinal, Sesion.GetId().Value);

            ResponseCanvasPie response = new ResponseCanvasPie();
            response.type = "pie";
            response.dataPoints = transaction.Result;
            response.showInLegend = true;
            response.toolTipContent = "#percent %";
            response.legendText = "{indexLabel}";

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The bound RequestDT goes to the BL unchanged along with the date range and user id. Only
        /// data and recordsTotal are filled in the reply, so any other field of ResponseDT keeps
        /// its default value.
        /// </summary>
        [HttpPost]
        public ActionResult TablaOtCreada(string fechaInicial, string fechaFinal, RequestDT request)
        {
            Transaction transaction = new Transaction();
            transaction = _consolidadoBl.TablaOtsCreadas<OtsCreadadTablaViewModel>(fechaInicial, fechaFinal, Sesion.GetId().Value, request);

            ResponseDT response = new ResponseDT();
            response.data = transaction.Result;
            response.recordsTotal = transaction.RecordsTotal;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ReporteClientePie(string fechaInicial, string fechaFinal)
        {
            Transaction transaction = new Transaction();
            // The two actions differ only in this flag and share both ReporteClientePie and the
            // view model: tipoOt is 1 here and 0 in ReporteClientePieCerrada.
            long tipoOt = 1;
            transaction = _consolidadoBl.ReporteClientePie<OtsCreadadPieViewModel>(fechaInicial, fechaFinal, Sesion.GetId().Value, tipoOt);

            ResponseCanvasPie response = new ResponseCanvasPie();
            response.type = "pie";
            response.dataPoints = transaction.Result;
            response.showInLegend = true;
            response.toolTipContent = "#percent %";
            response.legendText = "{indexLabel}";

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ReporteClientePieCerrada(string fechaInicial, string fechaFinal)
        {
            Transaction transaction = new Transaction();
            long tipoOt = 0;
            transaction = _consolidadoBl.ReporteClientePie<OtsCreadadPieViewModel>(fechaInicial, fechaFinal, Sesion.GetId().Value, tipoOt);

            ResponseCanvasPie response = new ResponseCanvasPie();
            response.type = "pie";
            response.dataPoints = transaction.Result;
            response.showInLegend = true;
            response.toolTipContent = "#percent %";
            response.legendText = "{indexLabel}";

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult TablaClienteCreada(string fechaInicial, string fechaFinal, RequestDT request)
        {
            Transaction transaction = new Transaction();
            transaction = _consolidadoBl.TablaClientes<ClienteTablaViewModel>(fechaInicial, fechaFinal, Sesion.GetId().Value, request);

            ResponseDT response = new ResponseDT();
            response.data = transaction.Result;
            response.recordsTotal = transaction.RecordsTotal;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Loads no data; the partial view receives a model holding only the id bound from the
        /// request.
        /// </summary>
        public ActionResult Productos(long id)
        {
            var viewmodel = new ProductosViewModel();
            viewmodel.Id = id;
                      
            return PartialView(viewmodel);
        }

        /// <summary>
        /// Without [HttpPost] this action accepts any verb. AllowGet is what lets a GET receive the
        /// JSON, because under the default DenyGet, MVC throws for a GET. clienteId is a
        /// non-nullable long, so a request that omits it fails before the action body runs.
        /// </summary>
        public ActionResult ClienteProductos(string fechaInicial, string fechaFinal, long clienteId)
        {
            Transaction transaction = new Transaction();
            transaction = _consolidadoBl.ProductosCliente<OtsCreadadPieViewModel>(fechaInicial, fechaFinal, Sesion.GetId().Value, clienteId);

            ResponseCanvasPie response = new ResponseCanvasPie();
            response.type = "pie";
            response.dataPoints = transaction.Result;
            response.showInLegend = true;
            response.toolTipContent = "#percent %";
            response.legendText = "{indexLabel}";

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Narrows the product table to one client; clienteId is passed after the session user id,
        /// followed by the table request.
        /// </summary>
        [HttpPost]
        public ActionResult ProdcustosTabla(string fechaInicial, string fechaFinal, long clienteId, RequestDT request)
        {
            Transaction transaction = new Transaction();
            transaction = _consolidadoBl.TablaProductos<ProductosTablaViewModel>(fechaInicial, fechaFinal, Sesion.GetId().Value, clienteId, request);

            ResponseDT response = new ResponseDT();
            response.data = transaction.Result;
            response.recordsTotal = transaction.RecordsTotal;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same shape as Productos: it reuses ProductosViewModel and sets only Id.
        /// </summary>
        public ActionResult Tarea(long id)
        {
            var viewmodel = new ProductosViewModel();
            viewmodel.Id = id;

            return PartialView(viewmodel);
        }

        /// <summary>
        /// Accepts any verb like ClienteProductos, and likewise depends on AllowGet to answer a GET
        /// with JSON.
        /// </summary>
        public ActionResult ClienteTareas(string fechaInicial, string fechaFinal, long clienteId)
        {
            Transaction transaction = new Transaction();
            transaction = _consolidadoBl.TareasCliente<OtsCreadadPieViewModel>(fechaInicial, fechaFinal, Sesion.GetId().Value, clienteId);

            ResponseCanvasPie response = new ResponseCanvasPie();
            response.type = "pie";
            response.dataPoints = transaction.Result;
            response.showInLegend = true;
            response.toolTipContent = "#percent %";
            response.legendText = "{indexLabel}";

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult TareasTabla(string fechaInicial, string fechaFinal, long clienteId, RequestDT request)
        {
            Transaction transaction = new Transaction();
            // Rows come from TablaTareas but are shaped as ProductosTablaViewModel, the same row
            // type that the product table uses.
            transaction = _consolidadoBl.TablaTareas<ProductosTablaViewModel>(fechaInicial, fechaFinal, Sesion.GetId().Value, clienteId, request);

            ResponseDT response = new ResponseDT();
            response.data = transaction.Result;
            response.recordsTotal = transaction.RecordsTotal;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Unlike Productos and Tarea, the id is stored as ClienteId on DetalleTareasViewModel.
        /// </summary>
        public ActionResult DetalleTareas(long id)
        {
            var viewmodel = new DetalleTareasViewModel();
            viewmodel.ClienteId = id;

            return PartialView(viewmodel);
        }

        [HttpPost]
        public ActionResult ListaOt(string fechaInicial, string fechaFinal, long clienteId, RequestDT request)
        {
            Transaction transaction = new Transaction();
            // Lists the OT rows for one client within the date range, shaped as
            // OtPorClienteTablaViewModel.
            transaction = _consolidadoBl.TablaOts<OtPorClienteTablaViewModel>(fechaInicial, fechaFinal, Sesion.GetId().Value, clienteId, request);

            ResponseDT response = new ResponseDT();
            response.data = transaction.Result;
            response.recordsTotal = transaction.RecordsTotal;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        public ActionResult SumatoriaProductos()
        {
            return PartialView();
        }

        [HttpPost]
        public ActionResult SumatoriaProductosPie(string fechaInicial, string fechaFinal)
        {
            Transaction transaction = new Transaction();
            // No client id is passed, so the totals are grouped only by the date range and user.
            transaction = _consolidadoBl.SumatoriaProductosPie<OtsCreadadPieViewModel>(fechaInicial, fechaFinal, Sesion.GetId().Value);

            ResponseCanvasPie response = new ResponseCanvasPie();
            response.type = "pie";
            response.dataPoints = transaction.Result;
            response.showInLegend = true;
            response.toolTipContent = "#percent %";
            response.legendText = "{indexLabel}";

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult TareasTablaSumatoria(string fechaInicial, string fechaFinal, RequestDT request)
        {
            Transaction transaction = new Transaction();
            // Rows come from TablaProductosSumatoria and are filtered only by dates and user, with
            // no client id.
            transaction = _consolidadoBl.TablaProductosSumatoria<ProductosTablaViewModel>(fechaInicial, fechaFinal, Sesion.GetId().Value, request);

            ResponseDT response = new ResponseDT();
            response.data = transaction.Result;
            response.recordsTotal = transaction.RecordsTotal;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        public ActionResult SumatoriaTareas()
        {
            return PartialView();
        }

        /// <summary>
        /// Lacks [HttpPost], so it accepts any verb, and AllowGet is needed for a GET to get the
        /// JSON back.
        /// </summary>
        public ActionResult SumatoriaTareasPie(string fechaInicial, string fechaFinal)
        {
            Transaction transaction = new Transaction();
            transaction = _consolidadoBl.SumatoriaTareasPie<OtsCreadadPieViewModel>(fechaInicial, fechaFinal, Sesion.GetId().Value);

            ResponseCanvasPie response = new ResponseCanvasPie();
            response.type = "pie";
            response.dataPoints = transaction.Result;
            response.showInLegend = true;
            response.toolTipContent = "#percent %";
            response.legendText = "{indexLabel}";

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult TareaSumatoriaDatatable(string fechaInicial, string fechaFinal, RequestDT request)
        {
            Transaction transaction = new Transaction();
            // Rows come from TablaClienteSumatoria, shaped as ProductosTablaViewModel.
            transaction = _consolidadoBl.TablaClienteSumatoria<ProductosTablaViewModel>(fechaInicial, fechaFinal, Sesion.GetId().Value, request);

            ResponseDT response = new ResponseDT();
            response.data = transaction.Result;
            response.recordsTotal = transaction.RecordsTotal;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same shape as DetalleTareas: the id is stored as ClienteId on DetalleTareasViewModel.
        /// </summary>
        public ActionResult Presupuestos(long id)
        {
            var viewmodel = new DetalleTareasViewModel();
            viewmodel.ClienteId = id;

            return PartialView(viewmodel);
        }

        public ActionResult PresupuestosPie(string fechaInicial, string fechaFinal, long clienteId)
        {
            Transaction transaction = new Transaction();
            // Here clienteId comes before the session user id, the reverse of the table actions,
            // which pass the user id first; keep that order when editing.
            transaction = _consolidadoBl.PresupuestoPie<OtsCreadadPieViewModel>(fechaInicial, fechaFinal, clienteId, Sesion.GetId().Value);

            ResponseCanvasPie response = new ResponseCanvasPie();
            response.type = "pie";
            response.dataPoints = transaction.Result;
            response.showInLegend = true;
            response.toolTipContent = "#percent %";
            response.legendText = "{indexLabel}";

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult PresupuestoTabla(string fechaInicial, string fechaFinal, long clienteId, RequestDT request)
        {
            Transaction transaction = new Transaction();
            // Per-client budget rows, shaped as PresupuestosTablaViewModel.
            transaction = _consolidadoBl.TablaPresupuesto<PresupuestosTablaViewModel>(fechaInicial, fechaFinal, Sesion.GetId().Value, clienteId, request);

            ResponseDT response = new ResponseDT();
            response.data = transaction.Result;
            response.recordsTotal = transaction.RecordsTotal;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        public ActionResult SumatoriaPresupuesto()
        {
            return PartialView();
        }

        /// <summary>
        /// Accepts any verb; AllowGet is what lets a GET receive the JSON.
        /// </summary>
        public ActionResult SumatoriaPresupuestoPie(string fechaInicial, string fechaFinal)
        {
            Transaction transaction = new Transaction();
            transaction = _consolidadoBl.SumatoriaPresupuesto<OtsCreadadPieViewModel>(fechaInicial, fechaFinal, Sesion.GetId().Value);

            ResponseCanvasPie response = new ResponseCanvasPie();
            response.type = "pie";
            response.dataPoints = transaction.Result;
            response.showInLegend = true;
            response.toolTipContent = "#percent %";
            response.legendText = "{indexLabel}";

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult PresupuestoTablaTotal(string fechaInicial, string fechaFinal, RequestDT request)
        {
            Transaction transaction = new Transaction();
            // Uses the same row type as PresupuestoTabla but passes no client id, so only the
            // dates and user filter the rows.
            transaction = _consolidadoBl.TablaPresupuestoTotal<PresupuestosTablaViewModel>(fechaInicial, fechaFinal, Sesion.GetId().Value, request);

            ResponseDT response = new ResponseDT();
            response.data = transaction.Result;
            response.recordsTotal = transaction.RecordsTotal;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
