/*
 * Serves the budget search screen and its data endpoint. Listar builds the filter page model from
 * four fixed filter-type options, the work-order states from TraficoCustom, and three BL lookups:
 * companies for the current user, budget states and budget types. It returns HTTP 500 with the BL
 * message as soon as any lookup errors. Buscar forwards the chosen option, filter value and paging
 * request to BuscarPresupuestoBl and returns the page and total as JSON.
 */
#region Using

using BL.General;
using BL.Gestion;
using BL.Produccion;
using SelraVia.Areas.Produccion.Models;
using PPE.Utils;
using System.Collections.Generic;
using System.Web.Mvc;

#endregion

namespace SelraVia.Areas.Produccion.Controllers
{
    #region Clase

    [AuthorizeP]
    [Authorize]
    public class BuscarPresupuestoController : Controller
    {
        /// <summary>
        /// Built from the session model in the constructor; only Buscar uses it, while Listar
        /// creates its own BLs.
        /// </summary>
        private BuscarPresupuestoBl _buscarPresupuestoBl;

        public BuscarPresupuestoController()
        {
            _buscarPresupuestoBl = new BuscarPresupuestoBl(Sesion.GetSesionModel());
        }

        #region Métodos

        public ActionResult Listar()
        {
            var model = new BuscarPresupuestoViewModel
            {
                ListaTipoFiltro = new List<SelectListItem>
                {
                    new SelectListItem { Value = "1", Text = "# Orden Trabajo" },
                    new SelectListItem { Value = "2", Text = "# Presupuesto" },
                    new SelectListItem { Value = "3", Text = "Estado Presupuesto" },
                    new SelectListItem { Value = "4", Text = "Tipo Presupuesto" }
                },
                ListaEstadoOrdenTrabajo = Trafico.TraficoCustom.ListaOrdenTrabajoEstados
            };
            UsuarioEmpresaBl usuarioEmpresaBl = new UsuarioEmpresaBl(Sesion.GetSesionModel());
            // The lookups run in order and the first error ends the action, so later lists are
            // never loaded.
            Transaction transaction = usuarioEmpresaBl.ListarOpcionesPorUsuario<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaEmpresas = transaction.Result;
            // The budget-state and budget-type BLs are built without the session model, unlike the
            // company lookup, which lists options for the user.
            var estadoAprobacionBl = new EstadoPresupuestoBl();
            transaction = estadoAprobacionBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaPresuestoEstado = transaction.Result;
            TipoPresupuestoBl tipoPresupuestoBl = new TipoPresupuestoBl();
            transaction = tipoPresupuestoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaTipoPresupuesto = transaction.Result;
            return View(model);
        }

        [HttpPost]
        public ActionResult Buscar(long opcion, long filtro, RequestDT request)
        {
            // opcion and filtro go to the BL as given, and results are typed as the work-order
            // view model whichever option is chosen.
            var transacction = _buscarPresupuestoBl.ListarOpcionesPorFiltro<BuscarPresupuestoPorOrdenTrabajoViewModel>(opcion, filtro, request);

            // error carries the message in both outcomes, while the total and data are set only
            // when the call did not error.
            var response = new ResponseDT
            {
                error = transacction.Message
            };

            if (transacction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transacction.RecordsTotal;
            response.data = transacction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion
    }

    #endregion
}
