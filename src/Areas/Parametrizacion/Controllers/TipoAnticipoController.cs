/*
 * Serves list, create and edit screens for TipoAnticipo records by passing grid requests and bound
 * form models to a TipoAnticipoBl built from the session model. GET actions return the list view
 * or partial forms, and POST actions return JSON that carries any business failure in its body
 * rather than in the HTTP status. Only the edit form's GET turns a failed lookup into an HTTP 500.
 * Each action is tagged with its own LISTAR, CREAR or EDITAR permission code.
 */
using BL.Parametrizacion;
using SelraVia.Areas.Parametrizacion.Models;
using PPE.Utils;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class TipoAnticipoController : Controller
    {
        private TipoAnticipoBl _TipoAnticipoBl;

        public TipoAnticipoController() {
            // One business object per controller instance, created with the session model read at
            // construction.
            _TipoAnticipoBl = new TipoAnticipoBl(Sesion.GetSesionModel());
        }

        [HasPermission("PAR-TIPO_ANTICIPO_LISTAR")]
        public ActionResult Listar() {
            return View();
        }

        [HttpPost]
        [HasPermission("PAR-TIPO_ANTICIPO_LISTAR")]
        public ActionResult Listar(RequestDT request) {
            var transacction = _TipoAnticipoBl.Listar<TipoAnticipoViewModel>(request);
            var response = new ResponseDT() { error = transacction.Message };
            // On Error only error is filled; recordsTotal and data are set only on the success
            // path.
            if (transacction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transacction.RecordsTotal;
            response.data = transacction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-TIPO_ANTICIPO_CREAR")]
        public ActionResult Crear() {
            // The create form starts from an empty view model, and no business call is made here.
            return PartialView(new CrearTipoAnticipoViewModel());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_ANTICIPO_CREAR")]
        public ActionResult Crear(CrearTipoAnticipoViewModel model) {
            var response = new ResponseP();
            // When model binding fails, Crear on the business object is never called and state
            // keeps ResponseP's default.
            if (!ModelState.IsValid) response.message = "Debes diligenciar el formulario correctamente.";
            else {
                var transaccion = _TipoAnticipoBl.Crear(model);
                // state is true only when the transaction is Ok, and the business message is
                // returned in both outcomes.
                response.state = transaccion.State == TransactionState.Ok;
                response.message = transaccion.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("PAR-TIPO_ANTICIPO_EDITAR")]
        public ActionResult Editar(long id) {
            var transaccion = _TipoAnticipoBl.Consultar<EditarTipoAnticipoViewModel>(id);
            // A failed lookup answers 500 with the business message instead of rendering an empty
            // form.
            if (transaccion.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaccion.Message);
            // The cast uses as, so a Result of another type reaches the view as null rather than
            // throwing.
            var model = transaccion.Result as EditarTipoAnticipoViewModel;
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("PAR-TIPO_ANTICIPO_EDITAR")]
        public ActionResult Editar(EditarTipoAnticipoViewModel model) {
            var response = new ResponseP();
            // An invalid form returns this fixed message without calling Editar.
            if (!ModelState.IsValid) response.message = "Debes diligenciar el formulario correctamente.";
            else {
                var transaccion = _TipoAnticipoBl.Editar(model);
                response.state = transaccion.State == TransactionState.Ok;
                response.message = transaccion.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
