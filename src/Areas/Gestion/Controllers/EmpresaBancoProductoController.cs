/*
 * Serves the management pages for a company's products with a bank. It lists the companies linked
 * to a bank, lists a company's products with one bank, creates and edits those products and
 * switches their state. GET actions render full views or partial forms. The list POST actions take
 * a paging request and answer with a ResponseDT in JSON, which carries only the error when the
 * business call fails. After every create or edit POST, the bank product type list is loaded again
 * so the partial form can be drawn again with its outcome messages in ModelState.
 */
using System.Web;
using System.Web.Mvc;
using BL.General;
using BL.Gestion;
using BL.Parametrizacion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Helpers;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class EmpresaBancoProductoController : Controller
    {
        /// <summary>
        /// Business object for company bank products, built once per controller instance and used
        /// by the product list POST, create, edit and state change actions.
        /// </summary>
        private EmpresaBancoProductoBl _empresaBancoProducto;
        /// <summary>
        /// Used only by the POST that lists a bank's companies.
        /// </summary>
        private BancoEmpresasBl _BancoEmpresasBl;

        public EmpresaBancoProductoController()
        {
            _empresaBancoProducto = new EmpresaBancoProductoBl();
            _BancoEmpresasBl = new BancoEmpresasBl();
        }

        public ActionResult ListarEmpresas(long id)
        {
            // The id is handed to the view through ViewBag so the page can send it back with its
            // list request.
            ViewBag.Id = id;
            return View();
        }
        [HttpPost]
        public ActionResult ListarEmpresas(RequestDT request, long id)
        {
            var transaction = _BancoEmpresasBl.ListarEmpresa<BancoEmpresasViewModel>(request, id);
            var response = new ResponseDT()
            {
                error = transaction.Message
            };
            // On failure the JSON keeps recordsTotal and data at their defaults and reports only
            // the business message in error.
            if (transaction.State == TransactionState.Failed) return Json(response, JsonRequestBehavior.DenyGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.DenyGet);
        }
        [HasPermission("GES-EMPRESA_BANCO_PRODUCTO_LISTAR")]
        public ActionResult Listar(long id, long bancoId)
        {
            BancoBl _bancoBl = new BancoBl();
            // The bank logo is loaded first, and if that fails the page is not drawn: a 500 status
            // carries the business message instead.
            var transaction = _bancoBl.ConsultarLogoBanco<ArchivoModel>(bancoId);
            if (transaction.State == TransactionState.Failed) return new HttpStatusCodeResult(500, transaction.Message);
            var model = new ListarEmpresaBancoProductoViewModel
            {
                EmpresaId = id,
                BancoId = bancoId,
                LogoModel = transaction.Result
            };

            return View(model);
        }

        [HttpPost]
        [HasPermission("GES-EMPRESA_BANCO_PRODUCTO_LISTAR")]
        public ActionResult Listar(long? id, long? bancoId, RequestDT request)
        {
            // The ids are nullable so binding still succeeds when one is absent, and a missing
            // company or bank id then gives a 404 before any query runs.
            if (!id.HasValue || !bancoId.HasValue) return new HttpStatusCodeResult(404);
            var transaction = _empresaBancoProducto.ConsultarProductos<EmpresaBancoProductoViewModel>(id.Value, bancoId.Value, request);
            var response = new ResponseDT()
            {
                error = transaction.Message
            };
            if (transaction.State == TransactionState.Failed) return Json(response, JsonRequestBehavior.DenyGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.DenyGet);
        }

        [HasPermission("GES-EMPRESA_BANCO_PRODUCTO_CREAR")]
        public ActionResult Crear(long id, long bancoId)
        {
            var bl = new TipoProductoBancoBl();
            // The product type options fill the form's drop-down, and if they cannot be loaded the
            // form is replaced by a 500 status.
            var transaction = bl.ConsultarLista<SelectListItem>();
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(500, transaction.Message);
            var model = new CrearEmpresaBancoProductoViewModel
            {
                EmpresaId = id,
                BancoId = bancoId,
                ListaTipos = transaction.Result
            };
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_BANCO_PRODUCTO_CREAR")]
        public ActionResult Crear(CrearEmpresaBancoProductoViewModel model)
        {
            // An invalid form is not saved and only gets a general error message.
            if (!ModelState.IsValid)
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            else
            {
                var dbTransaction = _empresaBancoProducto.Crear(model);
                // The ModelState key "Error" or "Success" labels the outcome and the business
                // message is its text, which lets the partial show the result of the save.
                var state = dbTransaction.State == TransactionState.Failed ? "Error" : "Success";
                ModelState.AddModelError(state, dbTransaction.Message);
            }
            // The posted model does not carry the drop-down items, so every path reloads them. A
            // failure here only adds an error, and ListaTipos is still set from the result.
            var bl = new TipoProductoBancoBl();
            var transaction = bl.ConsultarLista<SelectListItem>();
            if (transaction.State == TransactionState.Failed) ModelState.AddModelError("Error", transaction.Message);
            model.ListaTipos = transaction.Result;
            return PartialView(model);
        }

        [HasPermission("GES-EMPRESA_BANCO_PRODUCTO_EDITAR")]
        public ActionResult Editar(long id)
        {
            // Editing needs two loads, the product by id and then the type list, and either
            // failure returns a 500 with its message.
            var transaction = _empresaBancoProducto.ConsultarPorId<EditarEmpresaBancoProductoViewModel>(id);
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(500, transaction.Message);
            var model = (transaction.Result as EditarEmpresaBancoProductoViewModel);
            var bl = new TipoProductoBancoBl();
            // The same transaction variable is reused for the type list after the product model
            // has been taken from it.
            transaction = bl.ConsultarLista<SelectListItem>();
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(500, transaction.Message);
            model.ListaTipos = transaction.Result;
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_BANCO_PRODUCTO_EDITAR")]
        public ActionResult Editar(EditarEmpresaBancoProductoViewModel model)
        {
            // This follows the create flow: the empty Transaction is overwritten by the edit call
            // or by the type list load.
            var transaction = new Transaction();
            if (!ModelState.IsValid) ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            else
            {
                transaction = _empresaBancoProducto.Editar(model);
                var state = transaction.State == TransactionState.Failed ? "Error" : "Success";
                ModelState.AddModelError(state, transaction.Message);
            }
            var bl = new TipoProductoBancoBl();
            transaction = bl.ConsultarLista<SelectListItem>();
            if (transaction.State == TransactionState.Failed) ModelState.AddModelError("Error", transaction.Message);
            model.ListaTipos = transaction.Result;
            return PartialView(model);
        }

        [HttpPost]
        [HasPermission("GES-EMPRESA_BANCO_PRODUCTO_EDITAR")]
        public ActionResult CambiarEstado(long id, bool estado)
        {
            var transaction = _empresaBancoProducto.CambiarEstado(id, estado);
            var res = new ResponseP()
            {
                message = transaction.Message
            };
            // state stays false unless the business call reports Success, and the message is
            // returned in either case.
            if (transaction.State == TransactionState.Success) res.state = true;
            return Json(res, JsonRequestBehavior.DenyGet);
        }
    }
}
