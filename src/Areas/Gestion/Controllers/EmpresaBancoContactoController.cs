/*
 * Serves the pages and grid JSON for the contacts a company has at a bank, plus a list of
 * companies for a bank. GET actions render views, and the POST list actions return a ResponseDT
 * filled from the business layer's transaction. The create and edit forms post back to overloads
 * of the same name. On success these redirect to Listar with the company and bank ids; on failure
 * they redisplay the form with the error. Each contact view also loads the bank logo through a
 * BancoBl created inside the action, and answers 500 if that lookup fails.
 */
using BL.General;
using BL.Gestion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Helpers;
using System.Net;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    /// <summary>
    /// Both authorization filters apply to every action here; the HasPermission codes add a
    /// per-action check, and the ListarEmpresas pair has none, so only these class filters guard
    /// it.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class EmpresaBancoContactoController : Controller
    {
        private EmpresaBancoContactoBl _empresaBancoContactoBl;
        private BancoEmpresasBl _BancoEmpresasBl;

        /// <summary>
        /// Both business objects are built once per controller instance, while BancoBl is created
        /// fresh inside each action that needs a logo.
        /// </summary>
        public EmpresaBancoContactoController()
        {
            _empresaBancoContactoBl = new EmpresaBancoContactoBl();
            _BancoEmpresasBl = new BancoEmpresasBl();
        }

        public ActionResult ListarEmpresas(long id)
        {
            // Only the bank id reaches the view here, through ViewBag; the rows themselves come
            // from the POST overload below.
            ViewBag.Id = id;
            return View();
        }
        [HttpPost]
        public ActionResult ListarEmpresas(RequestDT request, long id)
        {
            var transaction = _BancoEmpresasBl.ListarEmpresa<BancoEmpresasViewModel>(request, id);
            // error is always set from the transaction message; on Error, recordsTotal and data
            // keep their defaults, so the grid gets an empty result with the message.
            var responseDT = new ResponseDT { error = transaction.Message };
            if (transaction.State == TransactionState.Error) return Json(responseDT, JsonRequestBehavior.AllowGet);
            responseDT.recordsTotal = transaction.RecordsTotal;
            responseDT.data = transaction.Result;
            return Json(responseDT, JsonRequestBehavior.AllowGet);
        }


        [HasPermission("GES-EMPRESA_BANCO_CONTACTO_LISTAR")]
        public ActionResult Listar(long id, long bancoId)
        {
            // This GET only prepares the logo and the two ids (id is the company, bancoId the
            // bank); the contacts are fetched by the POST overload.
            var bancoBl = new BancoBl();
            var transactionLogo = bancoBl.ConsultarLogoBanco<ArchivoModel>(bancoId);
            if (transactionLogo.State == TransactionState.Error)
                return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transactionLogo.Message);
            var model = new ListarEmpresaBancoContactoViewModel
            {
                EmpresaId = id,
                BancoId = bancoId,
                LogoModel = transactionLogo.Result
            };
            return View(model);
        }

        [HttpPost]
        [HasPermission("GES-EMPRESA_BANCO_CONTACTO_LISTAR")]
        public ActionResult Listar(long? id, long? bancoId, RequestDT request)
        {
            // The ids are nullable so a request missing either one reaches this 404 instead of
            // failing parameter binding on a non-nullable long.
            if (!id.HasValue || !bancoId.HasValue)
                return new HttpStatusCodeResult(HttpStatusCode.NotFound);
            var transaction = _empresaBancoContactoBl.ConsultarContactos<EmpresaBancoContactoViewModel>(id.Value, bancoId.Value, request);
            var responseDT = new ResponseDT { error = transaction.Message };
            if (transaction.State == TransactionState.Error) return Json(responseDT, JsonRequestBehavior.AllowGet);
            responseDT.recordsTotal = transaction.RecordsTotal;
            responseDT.data = transaction.Result;
            return Json(responseDT, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("GES-EMPRESA_BANCO_CONTACTO_CREAR")]
        public ActionResult Crear(long id, long bancoId)
        {
            var bancoBl = new BancoBl();
            var transactionLogo = bancoBl.ConsultarLogoBanco<ArchivoModel>(bancoId);
            if (transactionLogo.State == TransactionState.Error)
                return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transactionLogo.Message);
            var model = new CrearEmpresaBancoContactoViewModel
            {
                EmpresaId = id,
                BancoId = bancoId,
                LogoModel = transactionLogo.Result
            };
            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_BANCO_CONTACTO_CREAR")]
        public ActionResult Crear(CrearEmpresaBancoContactoViewModel model)
        {
            // With an invalid model the business layer is never called, and control falls through
            // to the logo reload and redisplay below.
            if (!ModelState.IsValid) ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            else
            {
                var transaction = _empresaBancoContactoBl.Crear(model);
                // The route values keep the redirect inside the Gestion area and return to the
                // list for the same company and bank.
                if (transaction.State == TransactionState.Ok)
                    return RedirectToAction("Listar", "EmpresaBancoContacto",
                                new { Area = "Gestion", id = model.EmpresaId, bancoId = model.BancoId });
                ModelState.AddModelError("Error", transaction.Message);
            }
            // Both failure paths reach this point; the logo is looked up again from model.BancoId
            // and assigned before the form is shown, and a logo error replaces the form with a
            // 500.
            var bancoBl = new BancoBl();
            var transactionLogo = bancoBl.ConsultarLogoBanco<ArchivoModel>(model.BancoId);
            if (transactionLogo.State == TransactionState.Error)
                return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transactionLogo.Message);
            model.LogoModel = transactionLogo.Result;
            return View(model);
        }

        [HasPermission("GES-EMPRESA_BANCO_CONTACTO_EDITAR")]
        public ActionResult Editar(long id)
        {
            // Only the contact id comes in; the bank id used for the logo is read from the stored
            // contact that this call returns.
            var transaction = _empresaBancoContactoBl.ConsultarContactoPorId<EditarEmpresaBancoContactoViewModel>(id);
            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transaction.Message);
            var model = transaction.Result as EditarEmpresaBancoContactoViewModel;
            var bancoBl = new BancoBl();
            var transactionLogo = bancoBl.ConsultarLogoBanco<ArchivoModel>(model.BancoId);
            if (transactionLogo.State == TransactionState.Error)
                return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transactionLogo.Message);
            model.LogoModel = transactionLogo.Result;
            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-EMPRESA_BANCO_CONTACTO_EDITAR")]
        public ActionResult Editar(EditarEmpresaBancoContactoViewModel model)
        {
            var transaction = new Transaction();
            // On this path the Transaction created above is never read; only the model error is
            // added before redisplay.
            if (!ModelState.IsValid)
            {
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            }
            else
            {
                transaction = _empresaBancoContactoBl.EditarContacto(model);
                if (transaction.State == TransactionState.Ok)
                    return RedirectToAction("Listar", "EmpresaBancoContacto",
                        new { Area = "Gestion", id = model.EmpresaId, bancoId = model.BancoId });
                ModelState.AddModelError("Error", transaction.Message);
            }
            // Same logo reload as in Crear, so a failed save or invalid form shows the form again
            // with its logo.
            var bancoBl = new BancoBl();
            var transactionLogo = bancoBl.ConsultarLogoBanco<ArchivoModel>(model.BancoId);
            if (transactionLogo.State == TransactionState.Error)
                return new HttpStatusCodeResult(HttpStatusCode.InternalServerError, transactionLogo.Message);
            model.LogoModel = transactionLogo.Result;
            return View(model);
        }
    }
}
