/*
 * Serves the role parameter screens through RolBl, which is built from the session model in the
 * constructor. Full views are used for listing, creating and editing, and POST actions answer with
 * JSON state and message. A status change is guarded by the edit permission, not a separate one.
 */
using BL.General;
using BL.Parametrizacion;
using Newtonsoft.Json;
using SelraVia.Areas.Parametrizacion.Models;
using PPE.Utils;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
  [AuthorizeP]
  [Authorize]
  public class RolController : Controller
  {
    private RolBl _rolBl;

    public RolController()
    {
      _rolBl = new RolBl(Sesion.GetSesionModel());
    }


    [HasPermission("PAR-ROL_LISTAR")]
    public ActionResult Listar()
    {
      return View();
    }


    [HttpPost]
    [HasPermission("PAR-ROL_LISTAR")]
    public ActionResult Listar(RequestDT request)
    {
      var trans = _rolBl.Listar<RolViewModel>(request);

      // error always holds trans.Message, while recordsTotal and data are set only when the state
      // is OK.
      var response = new ResponseDT
      {
        error = trans.Message
      };

      if (trans.State == TransactionState.OK)
      {
        response.recordsTotal = trans.RecordsTotal;
        response.data = trans.Result;
      }

      return Json(response, JsonRequestBehavior.AllowGet);
    }

    [HasPermission("PAR-ROL_CREAR")]
    public ActionResult Crear()
    {
      return View();
    }
    [HttpPost]
    [ValidateAntiForgeryToken]
    [HasPermission("PAR-ROL_CREAR")]
    public ActionResult Crear(CrearRolViewModel model)
    {
      ResponseP response = new ResponseP();
      // Invalid input skips the business call and leaves state unset.
      if (!ModelState.IsValid) response.message = "Debes diligenciar el formulario correctamente.";
      else
      {
        var trans = _rolBl.Crear(model);
        response.state = trans.State == TransactionState.OK;
        response.message = trans.Message;
      }

      return Json(response, JsonRequestBehavior.AllowGet);

    }

    [HasPermission("PAR-ROL_EDITAR")]
    public ActionResult Editar(long id)
    {
      var trans = _rolBl.Consultar<EditarRolViewModel>(id);
      // Only ERROR becomes a 500 response with the message; other states render the view.
      if (trans.State == TransactionState.ERROR)
        return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, trans.Message);
      // Because the model is dynamic, the View overload is picked at runtime from Result's actual
      // type.
      dynamic model = trans.Result;
      return View(model);
    }
    [HttpPost]
    [ValidateAntiForgeryToken]
    [HasPermission("PAR-ROL_EDITAR")]
    public ActionResult Editar(EditarRolViewModel model)
    {
      ResponseP response = new ResponseP();
      // The same validation gate as Crear: the model reaches Editar only when binding produced a
      // valid ModelState.
      if (!ModelState.IsValid) response.message = "Debes diligenciar el formulario correctamente.";
      else
      {
        var trans = _rolBl.Editar(model);
        response.state = trans.State == TransactionState.OK;
        response.message = trans.Message;
      }
      return Json(response, JsonRequestBehavior.AllowGet);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    [HasPermission("PAR-ROL_EDITAR")]
    public ActionResult CambiarEstado(CambiarEstadoRolViewModel model)
    {
      // Unlike Crear and Editar, the bound model goes straight to CambiarEstado with no ModelState
      // check, and the JSON reports that call's state and message.
      var trans = _rolBl.CambiarEstado(model);
      ResponseP response = new ResponseP {state = trans.State == TransactionState.OK,message=trans.Message};
      return Json(response, JsonRequestBehavior.AllowGet);
    }
  }
}
