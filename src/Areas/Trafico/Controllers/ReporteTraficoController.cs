/*
 * Serves a traffic report page. One action renders the view with the signed-in user's companies,
 * and every other action returns JSON for a pie chart, a server-paged table or a filter list. Each
 * action hands its bound parameters, and usually the session user id, to the shared
 * ReporteTraficoBl instance. It then wraps the result: pie actions build a ResponseCanvasPie with
 * fixed chart settings, table actions build a ResponseDT with data and recordsTotal, and the list
 * actions put a plain List in ResponseDT.data. The parameters build up level by level (company,
 * business unit, state, client, executive, product), so each deeper call carries the choices made
 * above it.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using BL.Trafico;
using SelraVia.Areas.Trafico.Models;
using PPE.Utils;

namespace SelraVia.Areas.Trafico.Controllers
{
    /// <summary>
    /// [Authorize] turns away unauthenticated requests before any action runs, so the Sesion.GetId
    /// calls below run only for a logged-in request; AuthorizeP is applied alongside it.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class ReporteTraficoController : Controller
    {
        /// <summary>
        /// Business-layer gateway used by every action; under the default controller factory a new
        /// controller, and so a new instance, is built for each request.
        /// </summary>
        private ReporteTraficoBl _ReporteTraficoBl;
        public ReporteTraficoController()
        {
            _ReporteTraficoBl = new ReporteTraficoBl();
        }

        /// <summary>
        /// Initial page load: the company list comes back already typed as SelectListItem, so the
        /// view can bind it straight to a dropdown. transaction.Result is used without checking for
        /// failure.
        /// </summary>
        public ActionResult Listar()
        {
            var transaction = _ReporteTraficoBl.ListaEmpresas<SelectListItem>((long)Sesion.GetId());
            var objs = new ReporteTraficoViewModel
            {
                ListaEmpresas = transaction.Result
            };
           
            return View(objs);
        }

        /// <summary>
        /// Company-level pie for the chosen date range and companies. The dates stay strings and
        /// are passed unparsed to the business layer, and no user id is sent here. The series
        /// settings are CanvasJS options: #percent makes each tooltip show the slice's share, and
        /// {indexLabel} makes each legend entry repeat the point's index label.
        /// </summary>
        public ActionResult PieEmpresas(string fechaInicial, string fechaFinal, List<long> empresasId)
        {
            Transaction transaction = new Transaction();

            transaction = _ReporteTraficoBl.ReporteEmpresas<GraficaPieEmpresaViewModel>(fechaInicial, fechaFinal,empresasId);

            ResponseCanvasPie response = new ResponseCanvasPie
            {
                type = "pie",
                dataPoints = transaction.Result,
                showInLegend = true,
                toolTipContent = "#percent %",
                legendText = "{indexLabel}"
            };

            // AllowGet is required because this action also answers GET; without it MVC throws
            // instead of returning JSON to a GET request.
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Company table for a server-side paged grid. RequestDT carries the grid's paging and
        /// sorting request, and recordsTotal lets the grid size its pager. Only data and
        /// recordsTotal are set on the response.
        /// </summary>
        public ActionResult TablaEmpresas(string fechaInicial, string fechaFinal, List<long> empresasId,RequestDT request)
        {
          
            Transaction transaction = new Transaction();

            transaction = _ReporteTraficoBl.ReporteEmpresasTablas<TablaEmpresaViewModel>(fechaInicial, fechaFinal, empresasId, request);

            ResponseDT response = new ResponseDT
            {
                data=transaction.Result,
                recordsTotal = transaction.RecordsTotal
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Lists one company's business units as SelectListItem rows for a filter table, scoped to
        /// the session user.
        /// </summary>
        public ActionResult TablaUnidadesFiltro(long empresaId, RequestDT request)
        {

            Transaction transaction = new Transaction();
            var usuarioId = Sesion.GetId();
            transaction = _ReporteTraficoBl.ReporteUnidadesNegocioFiltro<SelectListItem>(empresaId,  request, usuarioId);

            ResponseDT response = new ResponseDT
            {
                data = transaction.Result,
                recordsTotal = transaction.RecordsTotal
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        /// <summary>
        /// Despite its name, this returns the same company-level pie as PieEmpresas: it calls
        /// ReporteEmpresas with the same three arguments.
        /// </summary>
        public ActionResult PieUnidades(string fechaInicial, string fechaFinal, List<long> empresasId)
        {
            Transaction transaction = new Transaction();

            transaction = _ReporteTraficoBl.ReporteEmpresas<GraficaPieEmpresaViewModel>(fechaInicial, fechaFinal, empresasId);

            ResponseCanvasPie response = new ResponseCanvasPie
            {
                type = "pie",
                dataPoints = transaction.Result,
                showInLegend = true,
                toolTipContent = "#percent %",
                legendText = "{indexLabel}"
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// POST only. Returns the ids of the company's business units visible to the user, with
        /// recordsTotal left unset.
        /// </summary>
        [HttpPost]
        public ActionResult UnidadesArrayId(long empresaId)
        {
            var userId = Sesion.GetId();
            List<UnidadNegocioIdViewModel> list = new List<UnidadNegocioIdViewModel>();
            
            list = _ReporteTraficoBl.UnidadesNegocioArrayId<UnidadNegocioIdViewModel>(empresaId, userId);

            ResponseDT response = new ResponseDT
            {
                data = list
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// POST only. Business-unit pie whose filters arrive bound into the view model.
        /// </summary>
        [HttpPost]
        public ActionResult UnidadesNegocioPie(UnidadNegocioPieViewModel model)
        {
            // Overwrites any UsuarioId posted by the client, so the report is always scoped to the
            // session user; the same step appears in every pie action that takes a model.
            model.UsuarioId = Sesion.GetId();

            Transaction transaction = new Transaction();

            transaction = _ReporteTraficoBl.ReporteUnidadNegocioPie<GraficaPieEmpresaViewModel>(model);

            ResponseCanvasPie response = new ResponseCanvasPie
            {
                type = "pie",
                dataPoints = transaction.Result,
                showInLegend = true,
                toolTipContent = "#percent %",
                legendText = "{indexLabel}"
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Business-unit table for one company, limited to the selected units and the session user,
        /// and paged through RequestDT.
        /// </summary>
        public ActionResult TablaUnidadesNegocio(string fechaInicial, string fechaFinal, long empresaId, List<long> listUnidadesNegocio, RequestDT request)
        {
            var userId = Sesion.GetId();
            Transaction transaction = new Transaction();

            transaction = _ReporteTraficoBl.ReporteUnidadesTablas<TablaEmpresaViewModel>(fechaInicial, fechaFinal, empresaId, listUnidadesNegocio,userId, request);

            ResponseDT response = new ResponseDT
            {
                data = transaction.Result,
                recordsTotal = transaction.RecordsTotal
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Pie of business-unit states. The model again gets its UsuarioId from the session rather
        /// than from the request.
        /// </summary>
        public ActionResult PieEstadosUnidades(EstadoUnidadNegocioPieViewModel model)
        {
            model.UsuarioId = Sesion.GetId();

            Transaction transaction = new Transaction();

            transaction = _ReporteTraficoBl.ReporteEstadoUnidadNegocioPie<GraficaPieEmpresaViewModel>(model);

            ResponseCanvasPie response = new ResponseCanvasPie
            {
                type = "pie",
                dataPoints = transaction.Result,
                showInLegend = true,
                toolTipContent = "#percent %",
                legendText = "{indexLabel}"
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// State table for one business unit, filtered by the chosen state ids in ListaEstados.
        /// </summary>
        public ActionResult TablaEstadosUnidadesNegocio(string fechaInicial, string fechaFinal, long empresaId, long unidadNegocioId, List<long> ListaEstados, RequestDT request)
        {
            var userId = Sesion.GetId();
            Transaction transaction = new Transaction();

            transaction = _ReporteTraficoBl.ReporteEstadosUnidadesTablas<TablaEmpresaViewModel>(fechaInicial, fechaFinal, empresaId, unidadNegocioId, ListaEstados,userId, request);

            ResponseDT response = new ResponseDT
            {
                data = transaction.Result,
                recordsTotal = transaction.RecordsTotal
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Client filter table for a company, unit and state within the date range, returned as
        /// SelectListItem rows. The end-date parameter is named fechaFin here, not fechaFinal.
        /// </summary>
        public ActionResult TablaClientes(long empresaId,long unidadId, long estado, string fechaInicial, string fechaFin,RequestDT request)
        {

            Transaction transaction = new Transaction();
            var usuarioId = Sesion.GetId();
            transaction = _ReporteTraficoBl.ReporteClienteFiltro<SelectListItem>(empresaId, unidadId, estado, fechaInicial, fechaFin,  request, usuarioId);

            ResponseDT response = new ResponseDT
            {
                data = transaction.Result,
                recordsTotal = transaction.RecordsTotal
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// POST only. Returns the client list for the same filters as TablaClientes, without
        /// paging.
        /// </summary>
        [HttpPost]
        public ActionResult ClientesArrayId(long empresaId, string fechaInicial, string fechaFin, long unidadId, long estado)
        {
            var userId = Sesion.GetId();
            List<ClienteViewModel> list = new List<ClienteViewModel>();

            list= _ReporteTraficoBl.ClienteArrayId<ClienteViewModel>(empresaId, fechaInicial, fechaFin, unidadId,  estado, userId);

            ResponseDT response = new ResponseDT
            {
                data = list
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Client pie built from the bound model plus the session user id.
        /// </summary>
        public ActionResult ClientesPie(ClientePieViewModel model)
        {
            model.UsuarioId = Sesion.GetId();

            Transaction transaction = new Transaction();

            transaction = _ReporteTraficoBl.ReporteClientePie<GraficaPieEmpresaViewModel>(model);

            ResponseCanvasPie response = new ResponseCanvasPie
            {
                type = "pie",
                dataPoints = transaction.Result,
                showInLegend = true,
                toolTipContent = "#percent %",
                legendText = "{indexLabel}"
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Client table; unidadNegocioId is optional.
        /// </summary>
        public ActionResult DataTablaClientes(string fechaInicial, string fechaFinal, long empresaId, long? unidadNegocioId, long estado, List<long> listaClientes, RequestDT request)
        {
            
            Transaction transaction = new Transaction();
            var usuarioId = Sesion.GetId();
            // GetValueOrDefault sends 0 to the business layer when no business unit was supplied,
            // e.g. a request without unidadNegocioId passes unidadNegocioId = 0.
            transaction = _ReporteTraficoBl.ReporteClientesDataTable<TablaEmpresaViewModel>(fechaInicial, fechaFinal, empresaId, unidadNegocioId.GetValueOrDefault(), estado, listaClientes,usuarioId, request);

            ResponseDT response = new ResponseDT
            {
                data = transaction.Result,
                recordsTotal = transaction.RecordsTotal
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

     

        #region EJECUTIVOS
        /// <summary>
        /// POST only. Executive list for a client within the company, unit, state and date filters.
        /// Note that userId comes before clienteId in this business-layer call.
        /// </summary>
        [HttpPost]
        public ActionResult ListaEjecutivos(long empresaId, string fechaInicial, string fechaFin, long unidadId, long estado, long clienteId)
        {
            var userId = Sesion.GetId();
            List<EjecutivosViewModel> list = new List<EjecutivosViewModel>();

            list = _ReporteTraficoBl.ListaEjecutivos<EjecutivosViewModel>(empresaId, fechaInicial, fechaFin, unidadId, estado, userId, clienteId);

            ResponseDT response = new ResponseDT
            {
                data = list
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Paged executive filter table. A missing clienteId reaches the business layer as 0
        /// through GetValueOrDefault.
        /// </summary>
        public ActionResult EjecutivosDatetable(long empresaId, string fechaInicial, string fechaFin, long unidadId, long estado, long? clienteId, RequestDT request)
        {
            Transaction transaction = new Transaction();
            var usuarioId = Sesion.GetId();
            transaction = _ReporteTraficoBl.ReporteEjecutivoFiltro<SelectListItem>(empresaId, unidadId, estado, fechaInicial, fechaFin,  request, usuarioId, clienteId.GetValueOrDefault());

            ResponseDT response = new ResponseDT
            {
                data = transaction.Result,
                recordsTotal = transaction.RecordsTotal
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Executive pie; UsuarioId is taken from the session before the model is passed on.
        /// </summary>
        public ActionResult EjecutivoPie(EjecutivoPieViewModel model)
        {
            model.UsuarioId = Sesion.GetId();
            Transaction transaction = new Transaction();

            transaction = _ReporteTraficoBl.EjecutivoPie<GraficaPieEmpresaViewModel>(model);

            ResponseCanvasPie response = new ResponseCanvasPie
            {
                type = "pie",
                dataPoints = transaction.Result,
                showInLegend = true,
                toolTipContent = "#percent %",
                legendText = "{indexLabel}"
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Executive table for one client, limited to the chosen executive ids; a missing
        /// unidadNegocioId becomes 0.
        /// </summary>
        public ActionResult TablaEjecutivosPorCliente(string fechaInicial, string fechaFinal, long empresaId, long? unidadNegocioId, long estado, long clienteId, List<long> listaEjecutivos, RequestDT request)
        {
            
            Transaction transaction = new Transaction();
            var userId = Sesion.GetId();
            transaction = _ReporteTraficoBl.ReporteEjecutivosDataTable<TablaEmpresaViewModel>(fechaInicial, fechaFinal, empresaId, unidadNegocioId.GetValueOrDefault(), estado, clienteId, listaEjecutivos,userId, request);

            ResponseDT response = new ResponseDT
            {
                data = transaction.Result,
                recordsTotal = transaction.RecordsTotal
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region PRODUCTOS
        /// <summary>
        /// Product pie, the deepest chart level, scoped to the session user like the other pies.
        /// </summary>
        public ActionResult ProductosPie(ProductoPieViewModel model)
        {
            model.UsuarioId = Sesion.GetId();
            Transaction transaction = new Transaction();

            transaction = _ReporteTraficoBl.ProductoPie<GraficaPieEmpresaViewModel>(model);

            ResponseCanvasPie response = new ResponseCanvasPie
            {
                type = "pie",
                dataPoints = transaction.Result,
                showInLegend = true,
                toolTipContent = "#percent %",
                legendText = "{indexLabel}"
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Product table for a single executive under the full filter chain.
        /// </summary>
        public ActionResult ProductosDataTable(string fechaInicial, string fechaFinal, long empresaId, long unidadNegocioId, long estado, long clienteId, long ejecutivoId, RequestDT request)
        {
            Transaction transaction = new Transaction();
            var usuarioId = Sesion.GetId();
            // The business layer takes these arguments in a different order from this action's
            // signature: company, unit and state first, then dates, request and user, then client
            // and executive. Keep that order when editing the call.
            transaction = _ReporteTraficoBl.ProductosDataTable<TablaEmpresaViewModel>(empresaId, unidadNegocioId, estado, fechaInicial, fechaFinal, request, usuarioId, clienteId, ejecutivoId);

            ResponseDT response = new ResponseDT
            {
                data = transaction.Result,
                recordsTotal = transaction.RecordsTotal
            }; 

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }
}
