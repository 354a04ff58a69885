/*
 * Serves the cost-center screens of one company: a page view, a paged table feed, create and edit
 * partial forms with their JSON submit handlers, and two option-list feeds. Actions delegate to
 * one business object held in a field, which is built from the current session model. Each
 * returned transaction's State decides between an HTTP 500, a failed JSON reply or a success
 * reply. Editing runs in two steps: a cost-center lookup first decides a flag that the edit call
 * then receives.
 */
using System.Web;
using System.Web.Mvc;
using BL.Gestion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace SelraVia.Areas.Gestion.Controllers
{
  [AuthorizeP]
  [Authorize]
  public class EmpresaCentroCostoController : Controller
  {
    private EmpresaCentroCostoBl _empresaCentroCostoBl;
    public EmpresaCentroCostoController()
    {
      // Built from the session model, so every action that uses this field works under the
      // caller's session data.
      _empresaCentroCostoBl = new EmpresaCentroCostoBl(Sesion.GetSesionModel());
    }

    #region Vistas
    [HasPermission("GES-EMPRESA_CENTRO_COSTO_LISTAR")]
    public ActionResult Listar(long id)
    {
      // Company name and logo come from a separate business object built with a null argument
      // rather than the session-bound field. The result is cast to the page model, which is then
      // given the route id.
      var empresaBl = new EmpresaBl(null);
      var transaction = empresaBl.ConsultarNombreLogo<ListarEmpresaCentroCostoViewModel>(id);
      if (transaction.State == TransactionState.Error)
        return new HttpStatusCodeResult(500, transaction.Message);
      var model = transaction.Result as ListarEmpresaCentroCostoViewModel;
      model.EmpresaId = id;

      return View(model);
    }
    #endregion

    #region Api Listar
    [HttpPost]
    [HasPermission("GES-EMPRESA_CENTRO_COSTO_LISTAR")]
    public ActionResult Listar(long id, RequestDT request)
    {
      var transaction = _empresaCentroCostoBl.Listar<EmpresaCentroCostoViewModel>(id, request);
      // The error field carries the transaction message even on success.
      var respuesta = new ResponseDT
      {
        error = transaction.Message
      };
      // On failure the caller gets an HTTP 500 with the message instead of the table reply.
      if (transaction.State == TransactionState.Error)
        return new HttpStatusCodeResult(500, transaction.Message);

      respuesta.data = transaction.Result;
      respuesta.recordsTotal = transaction.RecordsTotal;

      return Json(respuesta, JsonRequestBehavior.AllowGet);
    }
    #endregion

    #region Api Crear
    [HasPermission("GES-EMPRESA_CENTRO_COSTO_CREAR")]
    public ActionResult Crear(long id)
    {
        var model = new CrearEmpresaCentroCostoViewModel
        {
          EmpresaId = id
        };
        return PartialView(model);
    }
    [HttpPost]
    [ValidateAntiForgeryToken]
    [HasPermission("GES-EMPRESA_CENTRO_COSTO_CREAR")]
    public ActionResult Crear(CrearEmpresaCentroCostoViewModel model)
    {
      var resp = new ResponseP();
      // When binding or validation fails, the business layer is never called and only the message
      // is set.
      if (!ModelState.IsValid)
        resp.message = "Debes diligenciar el formulario correctamente.";
      else
      {
        var transaction = _empresaCentroCostoBl.Crear(model);
        resp.state = transaction.State == TransactionState.Ok;
        resp.message = transaction.Message;
      }

      return Json(resp, JsonRequestBehavior.AllowGet);
    }
    #endregion
    #region Api Editar
    [HasPermission("GES-EMPRESA_CENTRO_COSTO_EDITAR")]
    public ActionResult Editar(long id)
    {
        var transaction = _empresaCentroCostoBl.Consultar<EditarEmpresaCentroCostoViewModel>(id);
        if (transaction.State == TransactionState.Error)
          return new HttpStatusCodeResult(500, transaction.Message);
        var model = transaction.Result;
        return PartialView(model);
    }
    [HttpPost]
    [ValidateAntiForgeryToken]
    [HasPermission("GES-EMPRESA_CENTRO_COSTO_EDITAR")]
    public ActionResult Editar(EditarEmpresaCentroCostoViewModel model)
    {
        var resp = new ResponseP();
        if (!ModelState.IsValid)
          resp.message = "Debes diligenciar el formulario correctamente.";
        else
        {
          // The lookup runs first. If it does not return Ok, its message is what the caller sees
          // and Editar is skipped.
          var transaction = _empresaCentroCostoBl.ConsultarCentroCosto<SelectListItem>(model);
          resp.message = transaction.Message;
          if (transaction.State == TransactionState.Ok)
          {
            // The flag is true only when the lookup's Value is the string "0" and Estado is true.
            // For example, Value "0" with Estado true gives true, while Value "12" or Estado false
            // gives false.
            var incluirCentroCosto = transaction.Result.Value == "0" && model.Estado;
            transaction = _empresaCentroCostoBl.Editar(model, incluirCentroCosto);
            resp.state = transaction.State == TransactionState.Ok;
            resp.message = transaction.Message;
          }
        }
        return Json(resp, JsonRequestBehavior.AllowGet);
    }
    #endregion

    #region Api ListarOpcionesPorEmpresa
    [HttpPost]
    public ActionResult ListarOpcionesPorEmpresa(long id)
    {
      // These option feeds carry no HasPermission attribute, so only the class-level attributes
      // gate them. The result is wrapped whatever the state, with state false and the message on
      // failure.
      var transaction = _empresaCentroCostoBl.ListarOpcionesPorEmpresa<SelectListItem>(id);
      var resp = new ResponseP
      {
        data = transaction.Result,
        state = transaction.State == TransactionState.Ok,
        message = transaction.Message
      };
      return Json(resp, JsonRequestBehavior.AllowGet);
    }
    #endregion
    #region Api ListarOpciones
    [HttpPost]
    public ActionResult ListarOpciones()
    {
      var transaction = _empresaCentroCostoBl.ListarOpciones<SelectListItem>();
      var resp = new ResponseP
      {
        data = transaction.Result,
        state = transaction.State == TransactionState.Ok,
        message = transaction.Message
      };
      return Json(resp, JsonRequestBehavior.AllowGet);
    }
    #endregion
  }
}
