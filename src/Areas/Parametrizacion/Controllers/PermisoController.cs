/*
 * Returns permission lists as JSON for GET calls, using a PermisoBl built without a session. One
 * action filters by a module id. The other passes the module id and a second id to ListarPoRol.
 */
using BL.General;
using BL.Parametrizacion;
using PPE.Utils;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
  [AuthorizeP]
  [Authorize]
  public class PermisoController : Controller
  {
    private PermisoBl _permisoBL;

    public PermisoController()
    {
      _permisoBL = new PermisoBl();
    }

    public ActionResult ListarPorModulo(long id)
    {
      var trans = _permisoBL.Listar<RequestGijgo>(id);

      // trans.Result is serialized whatever the transaction state.
      return trans.State == TransactionState.OK
           ? Json(trans.Result, JsonRequestBehavior.AllowGet)
           : Json(trans.Result, JsonRequestBehavior.AllowGet);
    }

    public ActionResult ListarPorModuloPorRol(long id, long id2)
    {
      var trans = _permisoBL.ListarPoRol<RequestGijgo>(id, id2);

      return trans.State == TransactionState.OK
           ? Json(trans.Result, JsonRequestBehavior.AllowGet)
           : Json(trans.Result, JsonRequestBehavior.AllowGet);
    }
  }
}
