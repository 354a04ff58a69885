/*
 * Backs the corporate indicator page. Listar fills the company dropdown, Usuario returns a paged
 * user table for a company, and two actions return one user's hours between two dates, one as raw
 * data and one as a two-column chart. Each action asks IndicadorCorporativoBl for a Transaction.
 * On an error state it sends back an empty response or a 500 instead of the result.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using SelraVia.Areas.HorasHombre.Models;
using BL.HorasHombre;
using PPE.Utils;

namespace SelraVia.Areas.HorasHombre.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class IndicadorCorporativoController : Controller
    {
        private IndicadorCorporativoBl _indicadorCorporativoBl;


        public IndicadorCorporativoController()
        {
            _indicadorCorporativoBl = new IndicadorCorporativoBl();
        }

        public ActionResult Listar()
        {
            var model = new IndicadorCorporativoViewModel();

            var data = _indicadorCorporativoBl.ListaEmpresas<SelectListItem>();
            model.ListaEmpresas = data.Result;
            return View(model);
        }

        public ActionResult Usuario(long? empresaId, RequestDT request)
        {
            // A missing empresaId becomes 0 and is still sent to the business layer, so what 0
            // returns is decided there.
            if (!empresaId.HasValue)
            {
                empresaId = 0;
            }

            var data = _indicadorCorporativoBl.Usuario<UsuarioEmpresaViewModel>(empresaId.Value, request);
            var response = new ResponseDT();

            // On error the table receives an empty ResponseDT with no error text.
            if (data.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = data.RecordsTotal;
            response.data = data.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        public ActionResult Horas_Usuario(long empresaId,long usuarioId, string FechaInicio, string FechaFin)
        {
            // Dates stay strings here; parsing them is left to the business layer.
            var data = _indicadorCorporativoBl.Horas_Usuario<IndicadorCorporativoHorasViewModel>(empresaId,usuarioId, FechaInicio, FechaFin);
            var response = new ResponseP();


            if (data.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

            response.data = data.Result;
            return Json(response, JsonRequestBehavior.AllowGet);


        }

        public ActionResult Horas_Usuario_tabla(long empresaId, long usuarioId, string FechaInicio, string FechaFin)
        {
            var data = _indicadorCorporativoBl.ReporteCliente<GraficaBarrasUsuarioViewModel>(empresaId, usuarioId, FechaInicio, FechaFin);

            // An error answers HTTP 500 with the business layer's message as the status
            // description.
            if (data.State == TransactionState.Error) return new HttpStatusCodeResult(500, data.Message);

            var horas = data.Result as GraficaBarrasUsuarioViewModel;

            // Two bars are built by hand from the single result, registered hours and budgeted
            // hours, each as a label and a y value.
            var chartData = new List<Dictionary<string, object>>
            {
            new Dictionary<string, object> { { "label", "Horas Registradas" }, { "y", horas.HorasRegistradas } },
            new Dictionary<string, object> { { "label", "Horas Presupuestadas" }, { "y", horas.HorasPresupuestadas } }
            };

            var response = new ResponseCanvasBarras
            {
                type = "column",
                dataPoints = chartData
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
