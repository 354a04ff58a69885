/*
 * Serves pages for records that belong to a company, with the company id taken from the route. The
 * GET actions for Listar and Crear fill view models with client and cost-center dropdowns from the
 * business layer, plus a fixed year list. The POST Listar returns filtered rows as JSON. Crear and
 * Editar pass the bound model to the business layer and redirect to Listar on success. On failure
 * they redisplay the form with the error message and lists rebuilt by CargarListas.
 */
using SelraVia.Areas.Gestion.Models;
using System.Net;
using BL.Gestion;
using System.Web.Mvc;
using System.Collections.Generic;


namespace SelraVia.Areas.Gestion.Controllers
{
    /// <summary>
    /// Every action carries both of these attributes in addition to its own HasPermission code.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class EmpresaClientePlanNegocioController : Controller
    {
        /// <summary>
        /// Created once per controller instance and used by every action for both lookups and
        /// writes.
        /// </summary>
        private EmpresaClientePlanNegocioBl _empresaClientePlanNegocio;
        private List<SelectListItem> ListaAnio;
        public EmpresaClientePlanNegocioController()
        {
            _empresaClientePlanNegocio = new EmpresaClientePlanNegocioBl();
            // Value and Text match, so the year posted back is the same string the user saw; this
            // one list instance is assigned to every view model that needs years.
            ListaAnio = new List<SelectListItem>() { new SelectListItem{Value="2016",Text="2016"},
            new SelectListItem{Value="2017",Text="2017"},
            new SelectListItem{Value="2018",Text="2018"},
            new SelectListItem{Value="2019",Text="2019"}};
        } 


        [HasPermission("GES-EMPRESA_CLIENTE_PLAN_NEGOCIO_LISTAR")]
        public ActionResult Listar(long id)
        {
            var response = new EmpresaClientePlanNegocioViewModel
                {
                    EmpresaId = id
                };

            // The type argument asks the business layer for items already shaped as dropdown
            // options.
            var result = _empresaClientePlanNegocio.ConsultarClientePorEmpresa<SelectListItem>(id);
            // An error in either lookup stops the page and returns status 500 with the
            // business-layer message.
            if (result.State == PPE.Utils.TransactionState.Error)
                return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, result.Message);

            response.ListaClientes = result.Result;
          
             // Reuses the variable, so both lookups must return the same generic result type.
             result = _empresaClientePlanNegocio.ConsultarCentroCostoPorEmpresa<SelectListItem>(id);
             if (result.State == PPE.Utils.TransactionState.Error)
                 return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, result.Message);

             response.ListaCentroCosto = result.Result;
          
             response.ListaAnios = ListaAnio;

            return View(response);
        }


        [HttpPost]
        [HasPermission("GES-EMPRESA_CLIENTE_PLAN_NEGOCIO_LISTAR")]
        public ActionResult Listar(long id,EmpresaClientePlanNegocioRequest request)
        {
            // The company id comes from the route, while year, cost center and client come from
            // the bound request and act as filters.
            var result = _empresaClientePlanNegocio.Listar<EmpresaClientePlanNegocioViewModel>(id, request.Anio, request.CentroCostoId, request.ClienteId);

            if (result.State == PPE.Utils.TransactionState.Ok)
                return Json(result.Result, JsonRequestBehavior.AllowGet);
            else
                return Json(result.Result, JsonRequestBehavior.AllowGet);
        }


        [HasPermission("GES-EMPRESA_CLIENTE_PLAN_NEGOCIO_CREAR")]
        public ActionResult Crear(long id)
        {
            var response = new CrearEmpresaClientePlanNegocioViewModel
            {
                EmpresaId = id
            };
            var result = _empresaClientePlanNegocio.ConsultarClientePorEmpresa<SelectListItem>(id);
            if (result.State == PPE.Utils.TransactionState.Error)
                return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, result.Message);

            response.ListaClientes = result.Result;

            result = _empresaClientePlanNegocio.ConsultarCentroCostoPorEmpresa<SelectListItem>(id);
            if (result.State == PPE.Utils.TransactionState.Error)
                return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, result.Message);

            response.ListaCentroCosto = result.Result;

            response.ListaAnios = ListaAnio;

            return View(response);
        }

        [HttpPost]
        [HasPermission("GES-EMPRESA_CLIENTE_PLAN_NEGOCIO_CREAR")]
        public ActionResult Crear(CrearEmpresaClientePlanNegocioViewModel model)
        {
            // Only the posted form fields are bound, so the dropdown lists are empty here and must
            // be reloaded before the view can be shown again.
            var result = _empresaClientePlanNegocio.Crear(model);

            if (result.State == PPE.Utils.TransactionState.Ok)
                return RedirectToAction("Listar", "EmpresaClientePlanNegocio", new { area = "Gestion", id = model.EmpresaId });
            else
            {
                // The "Error" key makes the business-layer message appear with the model errors in
                // the redisplayed form.
                ModelState.AddModelError("Error", result.Message);
                CargarListas(model);
                return View(model);
            }
        }

        [HttpPost]
        [HasPermission("GES-EMPRESA_CLIENTE_PLAN_NEGOCIO_EDITAR")]
        public ActionResult Editar(long id,CrearEmpresaClientePlanNegocioViewModel model)
        {
            // The route id identifies the edited record and is separate from model.EmpresaId,
            // which is used only for the redirect and the lists.
            var result=
            _empresaClientePlanNegocio.Editar(id,model);
            if (result.State == PPE.Utils.TransactionState.Ok)
                return RedirectToAction("Listar", "EmpresaClientePlannegocio", new { area = "Gestion", id = model.EmpresaId });
            else
            {
                ModelState.AddModelError("Error", result.Message);
                CargarListas(model);
                return View(model);
            }

            
        } 

        /// <summary>Las listas del formulario, para volver a mostrarlo tras un error.</summary>
        private void CargarListas(CrearEmpresaClientePlanNegocioViewModel model)
        {
            // Uses Result without checking State, unlike the GET actions, so a failed lookup does
            // not produce a 500 here.
            model.ListaClientes = _empresaClientePlanNegocio.ConsultarClientePorEmpresa<SelectListItem>(model.EmpresaId).Result;
            model.ListaCentroCosto = _empresaClientePlanNegocio.ConsultarCentroCostoPorEmpresa<SelectListItem>(model.EmpresaId).Result;
            model.ListaAnios = ListaAnio;
        }
    }
}
