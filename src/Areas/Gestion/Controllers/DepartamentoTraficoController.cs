/*
 * Serves the DepartamentoTrafico screens and their JSON endpoints, and each action forwards to the
 * one DepartamentoTraficoBl created in the constructor. The list, create and edit actions are
 * gated by permission codes, while the ListarActivos actions rely only on the class-level
 * authorization attributes. Paged lists reply with ResponseDT and writes reply with ResponseP,
 * built from the business result's State, Message, Result and RecordsTotal. Errors are reported in
 * two ways: Listar returns JSON holding the error text, whereas the ListarActivos actions return
 * HTTP 500.
 */
using System;
using System.Web.Mvc;
using BL.Gestion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class DepartamentoTraficoController : Controller
    {
        /// <summary>
        /// Not marked readonly, but in the code shown only the constructor assigns it.
        /// </summary>
        private DepartamentoTraficoBl _departamentoTraficoBl;

        public DepartamentoTraficoController()
        {
            _departamentoTraficoBl = new DepartamentoTraficoBl();

        }
        [HasPermission(new[] { "GES-DEPARTAMENTO_TRAFICO_LISTAR" })]
        public ActionResult Listar()
        {
            // These are values the rendered view can read to show the management sub-navigation
            // with this entry marked.
            ViewBag.SubNavbarGestion = true;
            ViewBag.SubNavbarGestionItemActive = "DEPARTAMENTO_TRAFICO";
            return View();
        }

        [HttpPost]
        [HasPermission(new[] { "GES-DEPARTAMENTO_TRAFICO_LISTAR" })]
        public ActionResult Listar(RequestDT request)
        {
            var transactionResult = _departamentoTraficoBl.Listar<DepartamentoTraficoViewModel>(request);
            var result = new ResponseDT { error = transactionResult.Message };
            // An error still comes back as HTTP 200 JSON, holding only the error text and no rows
            // or total.
            if (transactionResult.State == TransactionState.Error) return Json(result, JsonRequestBehavior.AllowGet);
            result.recordsTotal = transactionResult.RecordsTotal;
            result.data = transactionResult.Result;
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [HasPermission(new[] { "GES-DEPARTAMENTO_TRAFICO_CREAR" })]
        public ActionResult Crear()
        {
            return PartialView();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission(new[] { "GES-DEPARTAMENTO_TRAFICO_CREAR" })]
        public ActionResult Crear(CrearDepartamentoTraficoViewModel model)
        {
            // The bound model goes to the business layer with no ModelState check here. The
            // reply's state and message come entirely from the business result.
            var t = _departamentoTraficoBl.Crear(model);
            var result = new ResponseP
            {
                message = t.Message,
                state = t.State == TransactionState.Ok
            };
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [HasPermission(new[] { "GES-DEPARTAMENTO_TRAFICO_EDITAR" })]
        public ActionResult Editar(String id)
        {
            // The key is a string here, unlike the numeric ids elsewhere. A failed lookup renders
            // no form and returns 500 with the business message.
            var t = _departamentoTraficoBl.Consultar<EditarDepartamentoTraficoViewModel>(id);
            if (t.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, t.Message);
            var item = t.Result;
            return PartialView(item);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission(new[] { "GES-DEPARTAMENTO_TRAFICO_EDITAR" })]
        public ActionResult Editar(EditarDepartamentoTraficoViewModel model)
        {
            // Same mapping as Crear: state is true only for an Ok result, and the message is
            // passed through unchanged.
            var t = _departamentoTraficoBl.Editar(model);
            var result = new ResponseP
            {
                message = t.Message,
                state = t.State == TransactionState.Ok
            };
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarActivos(RequestDT request)
        {
            // Unlike Listar, a failure becomes a 500, so a table caller receives an HTTP error
            // instead of JSON with an error field.
            var t = _departamentoTraficoBl.ListarActivos<DepartamentoTraficoActivoViewModel>(request);
            var result = new ResponseDT { error = t.Message };
            if (t.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, t.Message);
            result.data = t.Result;
            result.recordsTotal = t.RecordsTotal;
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarActivosFiltradoPorUsuarioNoResponsable(long id, RequestDT request)
        {
            // The id is passed to the business layer together with the paging request, and that
            // layer decides which rows the filter removes.
            var t = _departamentoTraficoBl.ListarActivosFiltradoPorUsuarioNoResponsable<DepartamentoTraficoActivoViewModel>(id, request);
            var result = new ResponseDT { error = t.Message };
            if (t.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, t.Message);
            result.data = t.Result;
            result.recordsTotal = t.RecordsTotal;
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarActivosFiltradoPorUsuarioNoDepartamento(long id, RequestDT request)
        {
            // Same shape as the previous action: the id and paging request go to the business
            // layer, and an error becomes a 500.
            var t = _departamentoTraficoBl.ListarActivosFiltradoPorUsuarioNoDepartamento<DepartamentoTraficoActivoViewModel>(id, request);
            var result = new ResponseDT { error = t.Message };
            if (t.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, t.Message);
            result.data = t.Result;
            result.recordsTotal = t.RecordsTotal;
            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult ListarActivosPorUsuarioId(long id, RequestDT request)
        {
            // Returns the active entries the business layer links to this id, using the same
            // 500-on-error mapping as the other ListarActivos actions.
            var t = _departamentoTraficoBl.ListarActivosPorUsuarioId<DepartamentoTraficoActivoViewModel>(id, request);
            var result = new ResponseDT {error = t.Message};
            if (t.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, t.Message);
            result.data = t.Result;
            result.recordsTotal = t.RecordsTotal;
            return Json(result, JsonRequestBehavior.AllowGet);
        }
    }
}
