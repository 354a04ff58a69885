/*
 * Serves the campaign screens of the traffic area. Page actions load the company list into a view
 * model, lookup actions return select-list JSON, and grid actions wrap a result page in
 * ResponseDT. Write actions turn a Transaction into a ResponseP flag and message. Every action
 * makes one call on the shared _CampanaBl and branches on Transaction.State.
 */
using BL.Trafico;
using PPE.Utils;
using SelraVia.Areas.Trafico.Models;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Trafico.Controllers
{
    /// <summary>
    /// Both class-level attributes apply to every action, while actions marked HasPermission also
    /// name a specific permission code, so an action without it needs only the class-level checks.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class CampanaController : Controller
    {
        /// <summary>
        /// A single business-layer instance serves all actions of this controller; with MVC's
        /// default factory a new controller, and so a new instance, is built per request.
        /// </summary>
        CampanaBl _CampanaBl;
        public CampanaController()
        {
            _CampanaBl = new CampanaBl();
        }

        [HasPermission("TRA-CAMPANA_LISTAR")]
        public ActionResult Listar()
        {
            Transaction transaction;
            var model = new CamapanaViewModel();

            // The type argument makes the business layer return the companies as SelectListItem,
            // which the view model takes as its dropdown list without further mapping.
            transaction = _CampanaBl.ConsultarEmpresas<SelectListItem>();

            // On failure the view is not rendered; the business message travels as the description
            // of the 500 status instead.
            if (transaction.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, transaction.Message);
            }
            model.ListaEmpresas = transaction.Result;

            return View(model);
        }

        /// <summary>
        /// This action has no HttpPost attribute, so it answers GET, which is why AllowGet is
        /// required for the JSON result.
        /// </summary>
        public ActionResult ListarClientes(long id)
        {
            var transaction = _CampanaBl.ListarClientes<SelectListItem>(id);
            var response = new ResponseP();

            // On failure the client receives an empty ResponseP object rather than an array of
            // items, so callers must tell the two shapes apart.
            if (transaction.State == TransactionState.Error)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            return Json(transaction.Result, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("TRA-CAMPANA_CREAR")]
        public ActionResult CrearCampana()
        {
            Transaction transaction;
            var model = new CrearCamapanaViewModel();

            transaction = _CampanaBl.ConsultarEmpresas<SelectListItem>();

            if (transaction.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, transaction.Message);
            }
            model.ListaEmpresas = transaction.Result;

            // A partial view renders without the layout, so the caller receives only the form
            // fragment.
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("TRA-CAMPANA_CREAR")]
        public ActionResult CrearCampana(CrearCamapanaViewModel model)
        {
            var transaction = _CampanaBl.CrearCampana(model);

            // state is true only for TransactionState.Ok, so any non-Ok state reads as failure
            // together with the business message.
            var response = new ResponseP
            {
                message = transaction.Message,
                state = transaction.State == TransactionState.Ok
            };

            // The HTTP status is 200 on both paths, so the client can detect failure only through
            // the state flag.
            if (transaction.State == TransactionState.Error)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("TRA-CAMPANA_LISTAR")]
        public ActionResult ListarCampana(long empresaId, long clienteId, RequestDT request)
        {
            // Company id is passed before client id here, matching this action's own parameter
            // order.
            var transaction = _CampanaBl.ListarCampana <ListasCampana>(empresaId, clienteId, request);
            if (transaction.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, transaction.Message);
            }
            // Only the current page of rows and recordsTotal are filled; the other ResponseDT
            // members keep their defaults.
            var result = new ResponseDT
            {
                data = transaction.Result,
                recordsTotal = transaction.RecordsTotal,
            };

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("TRA-CAMPANA_EDITAR")]
        public ActionResult CambiarEstado(long Id, bool Estado)
        {
            ResponseP response = new ResponseP();
            // The requested state is passed through as given, so the business layer alone decides
            // whether the change is allowed.
            var result = _CampanaBl.CambiarEstado(Id, Estado);

            response.message = result.Message;
            response.state = result.State == TransactionState.Ok;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("TRA-CAMPANA_EDITAR")]
        public ActionResult EditarCampana(long id)
        {
            // Only Id is set; every other property of the model keeps its default until the form
            // is posted back.
            var model = new EditarCampana();

            model.Id = id;

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("TRA-CAMPANA_EDITAR")]
        public ActionResult EditarCampana(EditarCampana model)
        {
            ResponseP response = new ResponseP();
            // The posted model goes to CambiarCampana, and its Message and State are copied into
            // the response just as CambiarEstado does.
            var result = _CampanaBl.CambiarCampana(model);

            response.message = result.Message;
            response.state = result.State == TransactionState.Ok;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("TRA-CAMPANA_ASOCIAR")]
        public ActionResult AsociarCampaña()
        {
            Transaction transaction;
            var model = new AsociarCampanaVierModel();

            transaction = _CampanaBl.ConsultarEmpresas<SelectListItem>();

            if (transaction.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, transaction.Message);
            }
            model.ListaEmpresas = transaction.Result;

            return PartialView(model);
        }

        [HttpPost]
        public ActionResult SelectCampana( long clienteId, long empresaId)
        {
            // Unlike ListarCampana, client id is passed before company id, following the order of
            // this action's parameters.
            var transaction = _CampanaBl.ListarCampanas<SelectListItem>(clienteId, empresaId);
            var response = new ResponseP();

            if (transaction.State == TransactionState.Error)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            return Json(transaction.Result, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        public ActionResult SelectCampanaEstado(long clienteId, long empresaId, long estadoId)
        {
            // estadoId is an extra filter on top of the client and company used by SelectCampana.
            var transaction = _CampanaBl.ListarCampanasEstado<SelectListItem>(clienteId, empresaId, estadoId);
            var response = new ResponseP();

            if (transaction.State == TransactionState.Error)
            {
                return Json(response, JsonRequestBehavior.AllowGet);
            }

            return Json(transaction.Result, JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        public ActionResult ListarOt(long clienteId, long empresaId, RequestDT request)
        {
            // The parameters arrive as clienteId, empresaId but are passed as empresaId,
            // clienteId, so a request with clienteId=5 and empresaId=2 calls ListarOt(2, 5,
            // request).
            var transaction = _CampanaBl.ListarOt<ListarOtViewModel>(empresaId,clienteId, request);
            if (transaction.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, transaction.Message);
            }
            var result = new ResponseDT
            {
                data = transaction.Result,
                recordsTotal = transaction.RecordsTotal,
            };

            return Json(result, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("TRA-CAMPANA_ASOCIAR")]
        public ActionResult AsociarCampana(AsociarCampanaVierModel model)
        {
            // The posted model comes from the same view model class that AsociarCampaña fills with
            // companies.
            var transaction = _CampanaBl.AsociarCampana(model);


            var response = new ResponseP
            {
                message = transaction.Message,
                state = transaction.State == TransactionState.Ok
            };

            if (transaction.State == TransactionState.Error)
            {

                return Json(response, JsonRequestBehavior.AllowGet);
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("TRA-ASOCIACION_LISTAR")]
        public ActionResult ListarAsociacion(long empresaId, long clienteId, long campanaId, RequestDT request)
        {
            // Three ids narrow the list to one company, client and campaign, with paging taken
            // from request.
            var transaction = _CampanaBl.ListarAsociacion<ListasAsociacion>(empresaId, clienteId, campanaId, request);
            if (transaction.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, transaction.Message);
            }
            var result = new ResponseDT
            {
                data = transaction.Result,
                recordsTotal = transaction.RecordsTotal,
            };

            return Json(result, JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("TRA-ASOCIACION_ELIMINAR")]
        public ActionResult EliminarAsociacion(long id)
        {
            var transaction = _CampanaBl.EliminarAsociacion(id);
            // Unlike the other write actions, a failure here ends in a 500 status, so the JSON
            // body is built only when State is not Error.
            if (transaction.State == TransactionState.Error)
            {
                return new HttpStatusCodeResult(500, transaction.Message);
            }

            var response = new ResponseP
            {
                message = transaction.Message,
                state = transaction.State == TransactionState.Ok
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
