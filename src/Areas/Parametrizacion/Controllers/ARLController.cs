/*
 * Serves the ARL parameter screens. GET actions return the list view or partial create and edit
 * forms. POST actions pass bound view models to the ARLBl built in the constructor and answer with
 * JSON. Create and edit forms are filled with country options from a PaisBl before rendering. An
 * ERROR transaction while loading a form ends in a 500 response carrying the transaction's
 * message. Writes reach the business layer only after model validation passes.
 */
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
  [AuthorizeP]
  [System.Web.Mvc.Authorize]
  public class ARLController : Controller
  {
    /// <summary>
    /// Business object used by every action of this controller instance, built from the current
    /// session model.
    /// </summary>
    private ARLBl _ARLBl;

    public ARLController()
    {
      _ARLBl = new ARLBl(Sesion.GetSesionModel());
    }

    [HasPermission("PAR-ARL_LISTAR")]
    public ActionResult Listar()
    {
      return View();
    }

    [HttpPost]
    [HasPermission("PAR-ARL_LISTAR")]
    public ActionResult Listar(RequestDT request)
    {
      var trans = _ARLBl.Listar<ARLViewModel>(request);

      // The error field always carries trans.Message, while recordsTotal and data are filled only
      // when the state is OK, so a failed listing returns the message with no rows.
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

    [HasPermission("PAR-ARL_CREAR")]
    public ActionResult Crear()
    {
      PaisBl _PaisBl = new PaisBl(null);

      var trans_1 = _PaisBl.ListarOpciones<SelectListItem>(); // Obtenemos el select listado de los paises
      // Only ERROR aborts here; any other state goes on with whatever Result holds.
      if (trans_1.State == TransactionState.ERROR)
        return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, trans_1.Message);


      // Creamos el viewmodal para crear, con su lista pre cargada   
      var model = new CrearARLViewModel();
      model.ListaPaises = trans_1.Result;

      return PartialView(model);
    }

    [HttpPost]
    [HasPermission("PAR-ARL_CREAR")]
    [ValidateAntiForgeryToken]
    public ActionResult Crear(CrearARLViewModel model)
    {
      ResponseP response = new ResponseP();
      // On invalid input the business layer is not called and state is left unset, so the client
      // receives only this message.
      if (!ModelState.IsValid) response.message = "Debes diligenciar el formulario correctamente.";
      else
      {
        var trans = _ARLBl.Crear(model);
        response.state = trans.State == TransactionState.OK;
        response.message = trans.Message;
      }

      return Json(response, JsonRequestBehavior.AllowGet);
    }

    [HasPermission("PAR-ARL_EDITAR")]
    public ActionResult Editar(long id)
    {
      // Consultamos la ARL a editar 
      var trans = _ARLBl.Consultar<EditarARLViewModel>(id);
      if (trans.State == TransactionState.ERROR)
        return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, trans.Message);

      // The as cast yields null if Result is not an EditarARLViewModel.
      var model = trans.Result as EditarARLViewModel;

      PaisBl _PaisBl = new PaisBl(null);

      // Consultamos la lista de paises para el modelo 
      var trans_2 = _PaisBl.ListarOpciones<SelectListItem>(); // Obtenemos el select listado de los paises
      // The record is loaded before the country list, so a failed record lookup returns its own
      // message without querying countries.
      if (trans_2.State == TransactionState.ERROR)
        return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, trans_2.Message);

      // Pasamos la lista de paises obtenida al modelo 
      model.ListaPaises = trans_2.Result;

      return PartialView(model);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    [HasPermission("PAR-ARL_EDITAR")]
    public ActionResult Editar(EditarARLViewModel model)
    {
      ResponseP response = new ResponseP();
      if (!ModelState.IsValid) response.message = "Debes diligenciar el formulario correctamente.";
      else
      {
        var trans = _ARLBl.Editar(model);
        response.state = trans.State == TransactionState.OK;
        response.message = trans.Message;
      }

      return Json(response, JsonRequestBehavior.AllowGet);
    }

  }
}
