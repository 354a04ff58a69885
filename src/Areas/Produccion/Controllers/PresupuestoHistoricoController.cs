/*
 * Serves the history view of a budget. A GET returns the partial view, and a POST returns the
 * history rows for one presupuestoId as a JSON list. Two more POSTs return profitability data for
 * a given id. Each action builds a fresh PresupuestoHistoricoBl, reads the transaction it returns
 * and maps its State, Message and Result onto a ResponseDT or ResponseP sent as JSON.
 */
using System.Web.Mvc;
using BL.Gestion;
using SelraVia.Areas.Produccion.Models;
using BL.Produccion;
using PPE.Utils;
using SelraVia.Areas.Trafico;

namespace SelraVia.Areas.Produccion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class PresupuestoHistoricoController : Controller
    {
        [HasPermission("PRO-PRESUPUESTO_HISTORICO_LISTAR")]
        public ActionResult Listar()
        {
               // Only the empty partial view is returned here; its rows come from the POST
               // overload of the same name.
               return PartialView();
        }

        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_HISTORICO_LISTAR")]
        public ActionResult Listar(long presupuestoId, RequestDT request)
        {
            var presupuestoBl = new PresupuestoHistoricoBl();
            var transaction = presupuestoBl.Listar<PresupuestoHistoricoViewModel>(presupuestoId, request);

            var response = new ResponseDT {error = transaction.Message};

            // The message is copied whatever the outcome. On error the response goes back with
            // only that message, and recordsTotal and data stay at their defaults.
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        
        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_HISTORICO_CONSULTAR")]
        public ActionResult ConsultarRentabilidad(long id)
        {
            var presupuestoOverview = new PresupuestoHistoricoBl();
            var transaction = presupuestoOverview.ConsultarRentabilidadPresupuesto<RentabilidadPresupuestoViewModel>(id);

            // state is true only when the transaction is Ok, but data is filled in every case, so
            // a client should read state before trusting data.
            var response = new ResponseP { message = transaction.Message, state = transaction.State == TransactionState.Ok, data = transaction.Result };
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        
        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_HISTORICO_CONSULTAR")]
        public ActionResult ConsultarRentabilidadFinal(long id)
        {
            var presupuestoOverview = new PresupuestoHistoricoBl();
            // Same flow as ConsultarRentabilidad, but it reads the Final variant of the
            // profitability data.
            var transaction = presupuestoOverview.ConsultarRentabilidadPresupuestoFinal<RentabilidadPresupuestoViewModel>(id);

            var response = new ResponseP { message = transaction.Message, state = transaction.State == TransactionState.Ok, data = transaction.Result };
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        
    }
    
    
}
