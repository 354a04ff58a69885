/*
 * Manages a company's negotiations with its clients. A list page for one company gets its rows
 * from a POST, and the create and edit forms go through one helper that loads their option lists.
 * JSON endpoints save records and change their state, and another returns the commission types for
 * a client in a company. The company id travels from the list into each form model as EmpresaId,
 * and Formulario reads it to load only that company's clients and taxes. Form GETs answer HTTP 500
 * with the business message when the record or any option list fails to load.
 */
using BL.Gestion;
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Collections.Generic;
using System.Linq;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    /// <summary>
    /// Negociaciones de una empresa con sus clientes (la comisión que leen los presupuestos).
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class EmpresaClienteNegociacionController : Controller
    {
        private readonly EmpresaClienteNegociacionBl _negociacionBl = new EmpresaClienteNegociacionBl();

        [HasPermission("GES-EMPRESA_CLIENTE_NEGOCIACION_LISTAR")]
        public ActionResult Listar(long id) => View(new ListarEmpresaClienteNegociacionViewModel { EmpresaId = id });

        [HttpPost]
        [HasPermission("GES-EMPRESA_CLIENTE_NEGOCIACION_LISTAR")]
        public ActionResult Listar(long id, RequestDT request)
        {
            var transaction = _negociacionBl.Listar<EmpresaClienteNegociacionViewModel>(id, request);
            // Message, count and rows pass through as they come, so a failed listing still answers
            // JSON rather than an HTTP error.
            return Json(new ResponseDT { error = transaction.Message, recordsTotal = transaction.RecordsTotal, data = transaction.Result }, JsonRequestBehavior.AllowGet);
        }

        /// <summary>Opciones del formulario: clientes e impuestos de la empresa, tipos de régimen y de comisión.</summary>
        private ActionResult Formulario(dynamic model)
        {
            // The model is dynamic so both the create and the edit view models fit here; each must
            // expose EmpresaId and the four list properties, or the runtime binder throws when
            // they are read or set.
            long empresaId = model.EmpresaId;
            // All four lookups run before any is checked. Their positions in this array are the
            // ones read back below, so adding or reordering a list means changing both places.
            var listas = new[] { new EmpresaClientesBl().ListarOpcionesPorEmpresa<SelectListItem>(empresaId), new TipoRegimenBl().ListarOpciones<SelectListItem>(),
                _negociacionBl.ListarOpcionesTipoComision<SelectListItem>(), new EmpresaImpuestoBl().ListarOpcionesPorEmpresa<SelectListItem>(empresaId) };
            // The first failed lookup stops the form with HTTP 500 and that lookup's message.
            foreach (var lista in listas)
                if (lista.State == TransactionState.Error)
                    return new HttpStatusCodeResult(500, lista.Message);
            model.ListaClientes = listas[0].Result;
            model.ListaTiposRegimen = listas[1].Result;
            model.ListaTipoComisiones = listas[2].Result;
            model.ListaImpuestos = listas[3].Result;
            return PartialView(model);
        }

        /// <summary>Opciones del tipo de comisión de un presupuesto: "Sin comisión" (0) y los tipos negociados con el cliente en la empresa.</summary>
        [HttpPost]
        public ActionResult ListarOpcionesTipoComisionPorClienteYEmpresa(long clienteId = 0, long empresaId = 0)
        {
            var transaction = _negociacionBl.ListarOpcionesTipoComisionPorClienteYEmpresa<SelectListItem>(clienteId, empresaId);
            // The option with value 0 always comes first, and a null Result counts as empty, so
            // even a failed lookup leaves that single option. For example, two negotiated
            // commission types give three options.
            var opciones = new[] { new SelectListItem { Value = "0", Text = "Sin comisión" } }.Concat((IEnumerable<SelectListItem>)transaction.Result ?? new SelectListItem[0]);
            // state reports the lookup outcome separately from data, which always holds at least
            // the value 0 option.
            return Json(new ResponseP { state = transaction.State == TransactionState.Ok, message = transaction.Message, data = opciones.ToList() });
        }

        [HasPermission("GES-EMPRESA_CLIENTE_NEGOCIACION_CREAR")]
        public ActionResult Crear(long id) => Formulario(new CrearEmpresaClienteNegociacionViewModel { EmpresaId = id, Estado = true });

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_CLIENTE_NEGOCIACION_CREAR")]
        public ActionResult Crear(CrearEmpresaClienteNegociacionViewModel model) => Json(ResponseP.Guardar(ModelState.IsValid, () => _negociacionBl.Crear(model)));

        [HasPermission("GES-EMPRESA_CLIENTE_NEGOCIACION_EDITAR")]
        public ActionResult Editar(long id)
        {
            var transaction = _negociacionBl.Consultar<EditarEmpresaClienteNegociacionViewModel>(id);
            // The stored record already holds its EmpresaId, so it goes through the same option
            // loading as a new one.
            return transaction.State == TransactionState.Error ? new HttpStatusCodeResult(500, transaction.Message) : Formulario(transaction.Result);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_CLIENTE_NEGOCIACION_EDITAR")]
        public ActionResult Editar(EditarEmpresaClienteNegociacionViewModel model) => Json(ResponseP.Guardar(ModelState.IsValid, () => _negociacionBl.Editar(model)));

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_CLIENTE_NEGOCIACION_EDITAR")]
        public ActionResult CambiarEstado(long id, bool estado) => Json(ResponseP.Guardar(ModelState.IsValid, () => _negociacionBl.CambiarEstado(id, estado)));
    }
}
