/*
 * Manages a bank's product accounts, savings and current, through EmpresaBancoLibroBl, driven by a
 * listing page and small forms. ListarProducto builds the page with product types as select items,
 * and the ListarCuentasAhorros pair serves a grid: the GET passes ids through ViewBag and the POST
 * returns ResponseDT JSON. Both create GETs render the shared "CrearCuenta" partial with different
 * model types. The create and delete POSTs answer with ResponseP JSON, where message carries the
 * business layer's text and state is set to true only after a successful call.
 */
namespace SelraVia.Areas.Gestion.Controllers
{
    using PPE.Utils;
    using System.Net;
    using System.Web.Mvc;
    using BL.General;
    using BL.Gestion;
    using BL.Parametrizacion;
    using Areas.Gestion.Models;

    /// <summary>
    /// Same class filters as the other Gestion controllers; every action also carries a
    /// HasPermission code for list, create or delete.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class EmpresaBancoLibroController : Controller
    {
        private EmpresaBancoLibroBl _empresaBancoLiborBl;
        private TipoProductoBancoBl _tipoBancoProductoBl;

        public EmpresaBancoLibroController()
        {
            _empresaBancoLiborBl = new EmpresaBancoLibroBl();
            _tipoBancoProductoBl = new TipoProductoBancoBl();
        }

        /// <summary>
        /// Here id is the bank id and is stored as BancoId; a failure loading product types yields
        /// a 500 instead of the page.
        /// </summary>
        [HasPermission("GES-EMPRESA_BANCO_LIBRO_LISTAR")]
        public ActionResult ListarProducto(long id)
        {
            var model = new ListarEmpresaBancoLibroViewModel();
            var tipoBancoProducto = _tipoBancoProductoBl.ConsultarLista<SelectListItem>();
            if (tipoBancoProducto.State == TransactionState.Error)
                return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, tipoBancoProducto.Message);
            model.ListaTiposProductos = tipoBancoProducto.Result;
            model.BancoId = id;
            return View(model);
        }

        [HasPermission("GES-EMPRESA_BANCO_LIBRO_LISTAR")]
        public ActionResult ListarCuentasAhorros(long Id, long BancoId)
        {
            // Id is the product type; both values go to the view only through ViewBag, and the
            // rows come from the POST overload.
            ViewBag.TipoProducto = Id;
            ViewBag.BancoId = BancoId;
            return View();
        }

        [HttpPost]
        [HasPermission("GES-EMPRESA_BANCO_LIBRO_LISTAR")]
        public ActionResult ListarCuentasAhorros(long? Id, long BancoId, RequestDT request)
        {
            var transaction = _empresaBancoLiborBl.ListarCuentasAhorros<ListarCuentaAhorroEmpresaBancoLibroViewModel>(Id, BancoId, request);
            var responseDT = new ResponseDT { error = transaction.Message };
            if (transaction.State == TransactionState.Error) return Json(responseDT, JsonRequestBehavior.AllowGet);
            responseDT.recordsTotal = transaction.RecordsTotal;
            responseDT.data = transaction.Result;
            return Json(responseDT, JsonRequestBehavior.AllowGet);
        }

        // Movimientos del libro: id es el tipo de producto del libro donde se crean.
        [HasPermission("GES-EMPRESA_BANCO_LIBRO_CREAR")]
        public ActionResult CrearCuentaAhorro(long id, long bancoId)
        {
            // Only BancoId is placed on the model before the shared partial is rendered.
            var model = new CrearCuentaAhorroEmpresaBancoLibroViewModel();
            model.BancoId = bancoId;
            return PartialView("CrearCuenta", model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_BANCO_LIBRO_CREAR")]
        public ActionResult CrearCuentaAhorro(long id, CrearCuentaAhorroEmpresaBancoLibroViewModel model)
        {
            // The invalid-form reply leaves state unset, so the client gets the message without a
            // success flag and nothing is saved.
            if (!ModelState.IsValid)
                return Json(new ResponseP { message = "Debes diligenciar el formulario correctamente." }, JsonRequestBehavior.AllowGet);
            // The route id is handed to the business layer together with the posted model.
            var transaction = _empresaBancoLiborBl.CrearCuentaAhorro(id, model);
            var response = new ResponseP { message = transaction.Message };
            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            // Reached only when the transaction is not Error; the message from the business layer
            // is returned in both cases.
            response.state = true;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-EMPRESA_BANCO_LIBRO_CREAR")]
        public ActionResult CrearCuentaCorriente(long id, long bancoId)
        {
            // Mirrors CrearCuentaAhorro but with the current-account model, rendered through the
            // same "CrearCuenta" partial.
            var model = new CrearCuentaCorrienteEmpresaBancoLibroViewModel();
            model.BancoId = bancoId;
            return PartialView("CrearCuenta", model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_BANCO_LIBRO_CREAR")]
        public ActionResult CrearCuentaCorriente(long id, CrearCuentaCorrienteEmpresaBancoLibroViewModel model)
        {
            if (!ModelState.IsValid)
                return Json(new ResponseP { message = "Debes diligenciar el formulario correctamente." }, JsonRequestBehavior.AllowGet);
            // Same reply shape as the savings create: state true only when the business layer does
            // not report Error.
            var transaction = _empresaBancoLiborBl.CrearCuentaCorriente(id, model);
            var response = new ResponseP { message = transaction.Message };
            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.state = true;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_BANCO_LIBRO_ELIMINAR")]
        public ActionResult EliminarCuentaAhorro(EliminarCuentaAhorroEmpresaBancoLibroViewModel model)
        {
            // Only model.Id is sent; the business layer receives no account kind, so both delete
            // actions make the same call and differ only in their model type.
            var transaction = _empresaBancoLiborBl.Eliminar(model.Id);
            var response = new ResponseP { message = transaction.Message };
            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.state = true;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_BANCO_LIBRO_ELIMINAR")]
        public ActionResult EliminarCuentaCorriente(EliminarCuentaCorrienteEmpresaBancoLibroViewModel model)
        {
            // Identical to EliminarCuentaAhorro: the same Eliminar call with the posted id, and
            // the same ResponseP reply.
            var transaction = _empresaBancoLiborBl.Eliminar(model.Id);
            var response = new ResponseP { message = transaction.Message };
            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);
            response.state = true;
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
