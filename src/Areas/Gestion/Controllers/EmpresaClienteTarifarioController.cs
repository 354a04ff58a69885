/*
 * Serves the per-company client tariff screens. A GET renders the list page for a company id, and
 * a POST on the same route returns one page of rows as JSON from EmpresaClienteTarifarioBl.
 * Creation works the same way: a GET returns a partial form filled with the company's client
 * options, and a POST hands the form to the business layer and re-renders the partial with the
 * outcome. Every action requires an authenticated user and its named permission.
 */
using BL.Gestion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion
{
    [AuthorizeP]
    [Authorize]
    public class EmpresaClienteTarifarioController : Controller
    {
        /// <summary>
        /// One business-layer instance per controller, built in the constructor and used by both
        /// the list post and the create post.
        /// </summary>
        readonly EmpresaClienteTarifarioBl _clienteTarifarioBl;

        public EmpresaClienteTarifarioController()
        {
            _clienteTarifarioBl = new EmpresaClienteTarifarioBl();
        }

        [HasPermission("GES-EMPRESA_CLIENTE_TARIFARIO_LISTAR")]
        public ActionResult Listar(long id)
        {
            var model = new ListarEmpresaClienteTarifarioViewModel {EmpresaId = id};
            return View(model);
        }


        [HttpPost]
        [HasPermission("GES-EMPRESA_CLIENTE_TARIFARIO_LISTAR")]
        public ActionResult Listar(long? id, RequestDT request)
        {
            // id is nullable here, so a post without an id ends as a 404 instead of failing
            // parameter binding for a non-nullable long.
            if (!id.HasValue) return new HttpStatusCodeResult(404);
            var result = _clienteTarifarioBl.Listar<ListarEmpresaClienteTarifarioViewModel>((long)id, request);
            var response = new ResponseDT() { error = result.Message };
            // On error only the message goes back, and recordsTotal and data stay unset.
            if (result.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = result.RecordsTotal;
            response.data = result.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-EMPRESA_CLIENTE_TARIFARIO_CREAR")]
        public ActionResult Crear(long id)
        {
            BL.Gestion.EmpresaClientesBl _clientesBl = new BL.Gestion.EmpresaClientesBl();
            var resultado = _clientesBl.ListarOpcionesPorEmpresa<System.Web.Mvc.SelectListItem>(id);
            var model = new CrearEmpresaClienteTarifarioViewModel
            {
                EmpresaId = id,
                ListaClientes = resultado.Result,
            };

            return PartialView(model);
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_CLIENTE_TARIFARIO_CREAR")]
        public ActionResult Crear(long id, CrearEmpresaClienteTarifarioViewModel model)
        {
            // The model-state key carries the outcome type (Error or Success) and the value
            // carries the message for the re-rendered partial.
            if (!ModelState.IsValid) ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            else
            {
                var resultado = _clienteTarifarioBl.Crear<CrearEmpresaClienteTarifarioViewModel>(id, model);
                var type = resultado.State == TransactionState.Error ? "Error" : "Success";
                ModelState.AddModelError(type, resultado.Message);
            }
           
            // The posted form carries only the chosen client, not the option list, so the list is
            // loaded again before the partial is rendered on both paths.
            BL.Gestion.EmpresaClientesBl _clientesBl = new BL.Gestion.EmpresaClientesBl();
            var resultado2 = _clientesBl.ListarOpcionesPorEmpresa<System.Web.Mvc.SelectListItem>(id);
            model.ListaClientes = resultado2.Result;
            return PartialView(model);
        }


    }
}
