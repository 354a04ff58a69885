/*
 * Drives the client-employee report page: Listar builds the page from the session user's
 * companies, and the other actions answer JSON calls for a company's areas, user autocompletion,
 * pie charts and paged hour tables. Every action hands its filters to one shared EmpleadoClienteBl
 * and copies the returned Transaction into a response shape: ResponseCanvasPie for pies,
 * ResponseDT with recordsTotal and data for tables, and ResponseP for autocompletion. Apart from
 * CompletarUsuario, which also forwards State and Message, the report actions copy only Result and
 * RecordsTotal.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using SelraVia.Areas.HorasHombre.Models;
using SelraVia.Helpers;
using SelraVia.Models;
using BL.Gestion;
using PPE.Utils;
using BL.HorasHombre;

namespace SelraVia.Areas.HorasHombre.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class EmpleadoClienteController : Controller
    {
        /// <summary>
        /// Created once in the constructor and shared by every action of this controller instance.
        /// </summary>
        private EmpleadoClienteBl _EmpleadoClienteBl;

        public EmpleadoClienteController()
        {
            _EmpleadoClienteBl = new EmpleadoClienteBl();
        }

        public ActionResult Listar()
        {
            // Listar needs the session user id; without one it answers 404 and no page is
            // rendered.
            var id = Sesion.GetId();
            if (!id.HasValue)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.NotFound);

            var model = new EmpleadoClienteViewModel();
            // The company list is requested for this user id and its Result goes straight into the
            // dropdown list, while UsuarioId is kept in the model for the page.
            var data = _EmpleadoClienteBl.ListaEmpresas<SelectListItem>(id.Value);
            model.UsuarioId = id.Value;
            model.ListaEmpresas = data.Result; ;

            return View(model);
        }

        /// <summary>
        /// Returns the areas of company id as dropdown items, serialized as a bare JSON array
        /// rather than inside a ResponseP wrapper.
        /// </summary>
        public ActionResult ListarAreaPorEmpresa(long id)
        {
            var data = _EmpleadoClienteBl.ListarAreaPorEmpresa<SelectListItem>(id);
            return Json(data.Result, JsonRequestBehavior.AllowGet);
        }

        public ActionResult CompletarUsuario(string filtro, long? empresaId)
        {
            // A missing empresaId answers 400 before any lookup; filtro is passed on as is, so
            // null or empty text is left to the business layer.
            if (!empresaId.HasValue)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.BadRequest);
            var data = _EmpleadoClienteBl.FiltrarUsuarios<AutoCompletarViewModel>(filtro, empresaId.Value);

            // state is true only for TransactionState.Ok, so the client can tell a failure from an
            // empty result, and message carries the business layer's text either way.
            var response = new ResponseP
            {
                message = data.Message,
                state = data.State == TransactionState.Ok,
                data = data.Result
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Builds the pie from the users of areaId for the period in fecha.
        /// </summary>
        public ActionResult Pie_Area(string fecha, long empresaId, long areaId)
        {
            var data = new Transaction();

            data = _EmpleadoClienteBl.ReporteUsuariosPorArea<GraficaPieViewModel>(fecha, areaId);

            // These pie settings are the same in every pie action here; dataPoints takes the
            // GraficaPieViewModel list exactly as the business layer returned it.
            var response = new ResponseCanvasPie
            {
                type = "pie",
                dataPoints = data.Result,
                showInLegend = true,
                toolTipContent = "#percent %",
                legendText = "{indexLabel}"
            };

            return Json(response, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Paged table for one area: request carries the table's paging data, and RecordsTotal from
        /// the business layer becomes recordsTotal for the table.
        /// </summary>
        [HttpPost]
        public ActionResult GraficaTablaEmpresas(string fecha, long areaId, RequestDT request)
        {
            var data = new Transaction();

            data = _EmpleadoClienteBl.ReporteRablasEmpresaPorArea<ValorHoraUsuarios, EmpresaPorHoras, Total>(fecha, areaId, request);

            var response = new ResponseDT();

            response.recordsTotal = data.RecordsTotal;
            response.data = data.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Pie for the users whose ids are listed in datos over fecha.
        /// </summary>
        [HttpPost]
        public ActionResult GraficaPie(string fecha, long filtro, List<long> datos)
        {
            var data = new Transaction();

            data = _EmpleadoClienteBl.ReporteUsuriosPie<GraficaPieViewModel>(fecha, datos);

            var response = new ResponseCanvasPie
            {
                type = "pie",
                dataPoints = data.Result,
                showInLegend = true,
                toolTipContent = "#percent %",
                legendText = "{indexLabel}"
            };

            return Json(response, JsonRequestBehavior.AllowGet);

        }

        /// <summary>
        /// Same table shape as GraficaTablaEmpresas, but driven by the id list in datos instead of
        /// a single area.
        /// </summary>
        [HttpPost]
        public ActionResult GraficaTablaUsuarios(string fecha, long filtro, List<long> datos, RequestDT request)
        {
            var data = new Transaction();

            data = _EmpleadoClienteBl.ReporteTablaUsuario<ValorHoraUsuarios, EmpresaPorHoras, Total>(fecha, datos, request);

            var response = new ResponseDT();

            response.recordsTotal = data.RecordsTotal;
            response.data = data.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the modal partial view with EmpresaModalId set from the incoming id.
        /// </summary>
        public ActionResult Modal(long id)
        {
            var model = new ModalViewModel();
            model.EmpresaModalId = id;
            return PartialView(model);
        }

        /// <summary>
        /// Pie for a client company: a single id in datos and empresaId are both sent to the
        /// business layer, unlike Pie_Area, which sends only the area.
        /// </summary>
        public ActionResult Clientes_Pie_area(string fecha,long datos, long empresaId)
        {
            var data = new Transaction();
            data = _EmpleadoClienteBl.ReporteUsuriosPie_Area_Cliente<GraficaPieViewModel>(fecha, datos, empresaId);

            var response = new ResponseCanvasPie
            {
                type = "pie",
                dataPoints = data.Result,
                showInLegend = true,
                toolTipContent = "#percent %",
                legendText = "{indexLabel}"
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Table for one area within one company; both ids reach the business layer, unlike
        /// GraficaTablaEmpresas, which sends only the area.
        /// </summary>
        [HttpPost]
        public ActionResult GraficaTablaEmpresasArea(string fecha,long empresaId, long areaId, RequestDT request)
        {
            var data = new Transaction();
            data = _EmpleadoClienteBl.ReporteTablaPorArea<ValorHoraUsuarios, EmpresaPorHoras, Total>(fecha, empresaId, areaId, request);

            var response = new ResponseDT();

            response.recordsTotal = data.RecordsTotal;
            response.data = data.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Pie over the id list in datos limited by empresaId; it has no HttpPost attribute, so it
        /// answers any HTTP verb.
        /// </summary>
        public ActionResult Clientes_Pie(string fecha,List<long> datos,long empresaId)
        {
            var data = new Transaction();
            data = _EmpleadoClienteBl.ReporteUsuriosPieClientes<GraficaPieViewModel>(fecha, datos, empresaId);

            var response = new ResponseCanvasPie
            {
                type = "pie",
                dataPoints = data.Result,
                showInLegend = true,
                toolTipContent = "#percent %",
                legendText = "{indexLabel}"
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Table counterpart of Clientes_Pie, taking the same fecha, empresaId and datos plus the
        /// paging request.
        /// </summary>
        public ActionResult Clientes(string fecha, long empresaId, List<long> datos, RequestDT request)
        {
            var data = new Transaction();

            data = _EmpleadoClienteBl.ReporteTablaCliente<ValorHoraUsuarios, EmpresaPorHoras, Total>(fecha, empresaId, datos, request);

            var response = new ResponseDT();

            response.recordsTotal = data.RecordsTotal;
            response.data = data.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }

}
