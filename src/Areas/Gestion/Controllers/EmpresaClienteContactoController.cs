/*
 * Handles a company's client contacts: a list page with a client filter, a paged table feed,
 * create and edit partial forms, a status change, and an options feed for one company and client.
 * Form pages borrow a separate clients business object to fill the client drop-down, and the
 * create and edit forms also get the shared month list. Submit handlers skip the business call
 * when the model is invalid. Otherwise they copy the transaction's message and Ok state into a
 * JSON reply.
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
  public class EmpresaClienteContactoController : Controller
  {
    private EmpresaClienteContactoBl _empresaClienteContacto;
    public EmpresaClienteContactoController()
    {
      // Unlike the cost-center controller, this business object is built without the session
      // model.
      _empresaClienteContacto = new EmpresaClienteContactoBl();
    }

    #region Vistas


    [HasPermission("GES-EMPRESA_CLIENTE_CONTACTOS_LISTAR")]
    public ActionResult Listar(long id)
    {
      var model = new ListarEmpresaClienteContactoViewModel
      {
        EmpresaId = id
      };

      // Client options for the filter come from the clients business object. A failure there fails
      // the whole page with HTTP 500.
      var clienteBl = new EmpresaClientesBl();
      var transaction = clienteBl.ListarOpcionesPorEmpresa<SelectListItem>(id);
      if (transaction.State == TransactionState.Error)
        return new HttpStatusCodeResult(500, transaction.Message);
      model.ListaClientes = transaction.Result;

      return View(model);
    }
    #endregion
    #region Api Listar
    [HttpPost]
    [HasPermission("GES-EMPRESA_CLIENTE_CONTACTOS_LISTAR")]
    public ActionResult Listar(long id, RequestDT request, long? clienteId)
    {
      // The clienteId filter is optional, and a null value is passed on as-is to the business
      // layer.
      var transaction = _empresaClienteContacto.Listar<EmpresaClienteContactoViewModel>(id, request, clienteId);
      var respuesta = new ResponseDT
      {
        error = transaction.Message
      };
      // On failure this still returns a normal JSON response, not an HTTP 500. Only error is
      // filled, and data and recordsTotal are left unset.
      if (transaction.State == TransactionState.Error)
        return Json(respuesta, JsonRequestBehavior.AllowGet);
      
      respuesta.recordsTotal = transaction.RecordsTotal;
      respuesta.data = transaction.Result;

      return Json(respuesta, JsonRequestBehavior.AllowGet);
    }
    #endregion
    #region Api Crear
    [HasPermission("GES-EMPRESA_CLIENTE_CONTACTOS_CREAR")]
    public ActionResult Crear(long id)
    {
        var model = new CrearEmpresaClienteContactoViewModel
        {
          EmpresaId = id
        };

        // The create form needs both the client drop-down and the month list. If the client lookup
        // fails, the form is not rendered and HTTP 500 is returned.
        var clienteBl = new EmpresaClientesBl();
        var transaction = clienteBl.ListarOpcionesPorEmpresa<SelectListItem>(id);
        if (transaction.State == TransactionState.Error)
          return new HttpStatusCodeResult(500, transaction.Message);
        model.ListaClientes = transaction.Result;

        model.ListaMes = GestionCustom.ListaMeses;
        return PartialView(model);
    }
    [HttpPost]
    [ValidateAntiForgeryToken]
    [HasPermission("GES-EMPRESA_CLIENTE_CONTACTOS_CREAR")]
    public ActionResult Crear(CrearEmpresaClienteContactoViewModel model)
    {
        var resp = new ResponseP();
        // An invalid model leaves state untouched and returns only the fixed message.
        if (!ModelState.IsValid)
          resp.message = "Debes diligenciar el formulario correctamente.";
        else
        {
          var transaction = _empresaClienteContacto.Crear(model);
          resp.message = transaction.Message;
          resp.state = transaction.State == TransactionState.Ok;
        }
      

      return Json(resp, JsonRequestBehavior.AllowGet);
    }
    #endregion
    #region Api Editar
    [HasPermission("GES-EMPRESA_CLIENTE_CONTACTOS_EDITAR")]
    public ActionResult Editar(long id)
    {
        var transaction = _empresaClienteContacto.Consultar<EditarEmpresaClienteContactoViewModel>(id);
        if (transaction.State == TransactionState.Error)
          return new HttpStatusCodeResult(500, transaction.Message);
        var model = transaction.Result as EditarEmpresaClienteContactoViewModel;

        // The edit form only re-attaches the month list. Client options are not loaded here, so
        // the form relies on what Consultar returned.
        model.ListaMes = GestionCustom.ListaMeses;
        return PartialView(model);
    }
    [HttpPost]
    [ValidateAntiForgeryToken]
    [HasPermission("GES-EMPRESA_CLIENTE_CONTACTOS_EDITAR")]
    public ActionResult Editar(EditarEmpresaClienteContactoViewModel model)
    {
        var resp = new ResponseP();
        if (!ModelState.IsValid)
          resp.message = "Debes diligenciar el formulario correctamente.";
        else
        {
          var transaction = _empresaClienteContacto.Editar(model);
          resp.message = transaction.Message;
          resp.state = transaction.State == TransactionState.Ok;
        }



      return Json(resp, JsonRequestBehavior.AllowGet);
    }
    #endregion
    #region Api CambiarEstado
    /// <summary>
    /// Status changes reuse the edit permission code and follow the same invalid-model and JSON
    /// reply pattern as the form submits.
    /// </summary>
    [HttpPost]
    [HasPermission("GES-EMPRESA_CLIENTE_CONTACTOS_EDITAR")]
    public ActionResult CambiarEstado(CambiarEstadoEmpresaClienteContactoViewModel model)
    {
        var resp = new ResponseP();
        if (!ModelState.IsValid)
          resp.message = "Debes diligenciar el formulario correctamente.";
        else
        {
          var transaction = _empresaClienteContacto.CambiarEstado(model);
          resp.message = transaction.Message;
          resp.state = transaction.State == TransactionState.Ok;
        }



      return Json(resp, JsonRequestBehavior.AllowGet);
    }
    #endregion

    #region Api ListarOpciones
    [HttpPost]
    public ActionResult ListarOpciones(long empresaId, long clienteId)
    {
      // Both ids are bound from the request. No permission attribute beyond the class-level ones
      // applies, and the result is wrapped regardless of state.
      var transaction = _empresaClienteContacto.ListarOpciones<SelectListItem>(empresaId, clienteId);
      var resp = new ResponseP
      {
        data = transaction.Result,
        message = transaction.Message,
        state = transaction.State == TransactionState.Ok
      };
      return Json(resp, JsonRequestBehavior.AllowGet);
    }
    #endregion
  }
}
