using System.Web.Mvc;
using BL.Produccion;
using System.Web;
using PPE.Utils;
using SelraVia.Areas.Produccion.Models;
using SelraVia.Helpers;

namespace SelraVia.Areas.Produccion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class PresupuestoRentabilidadController : Controller
    {
        /// <summary>
        /// Built per controller instance from the current session, like the anticipo controller.
        /// </summary>
        private PresupuestoRentabilidadBl _presupuestoRentabilidadBl;

        public PresupuestoRentabilidadController()
        {
            // Propiedad para manejar los datos de sesion
            _presupuestoRentabilidadBl = new PresupuestoRentabilidadBl(Sesion.GetSesionModel());
        }

        /// <summary>
        /// Método que muestra la vista del listado de Presupuesto Rentabilidad
        /// </summary>
        [HasPermission("PRO-PRESUPUESTO_RENTABILIDAD_LISTAR")]
        public ActionResult Listar()
        {
            // Renders only the table shell; rows come from the POST Listar.
            return PartialView();
        }

        /// <summary>
        /// Método que lista los Presupuesto Rentabilidad
        /// </summary>
        /// <param name="request">Contiene los datos de la paginación (inicio y número de datos por página) y datos de busqueda por columnas y global.</param
        [HttpPost]
        [HasPermission("PRO-PRESUPUESTO_RENTABILIDAD_LISTAR")]
        public ActionResult Listar(long presupuestoId, RequestDT request)
        {
            // On error only the message is returned; recordsTotal and data are set only when the
            // listing succeeds.
            var transaction = _presupuestoRentabilidadBl.Listar<PresupuestoRentabilidadViewModel>(presupuestoId, request);
            var responseDT = new ResponseDT { error = transaction.Message };
            if (transaction.State == TransactionState.Error)
                return Json(responseDT, JsonRequestBehavior.DenyGet);
            responseDT.recordsTotal = transaction.RecordsTotal;
            responseDT.data = transaction.Result;
            return Json(responseDT, JsonRequestBehavior.DenyGet);
        }
    }
}
