/*
 * Manages client tariff groups through MVC actions: a listing page backed by a paged JSON feed,
 * plus create and edit forms served as partial views. The GET actions render markup, while the
 * POST actions return JSON with a success flag and the business layer's message, so the calling
 * page decides how to show the result. All data access goes through one business-layer object
 * built from the current session, and each call's Transaction state chooses between an error
 * result and the normal response.
 */
using BL.Gestion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class ClienteGrupoTarifarioController : Controller
    {
        private ClienteGrupoTarifarioBl _grupoTarifarioBl;
        public ClienteGrupoTarifarioController()
        {
            _grupoTarifarioBl = new ClienteGrupoTarifarioBl(Sesion.GetSesionModel());
        }

        [HttpGet]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        public ActionResult Listar(RequestDT request)
        {
            // The table's paging and search request is passed through, and rows come back as
            // ClienteGrupoTarifarioViewModel; RecordsTotal is the count the table pages against.
            var Transaction = _grupoTarifarioBl.Listar<ClienteGrupoTarifarioViewModel>(request);
            var response = new ResponseDT { error = Transaction.Message };
            // An error answers with status 500 and the message; the JSON body is only sent on
            // success.
            if (Transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, Transaction.Message);
            else
            {
                response.recordsTotal = Transaction.RecordsTotal;
                response.data = Transaction.Result;
            }
                
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public ActionResult Crear()
        {
            // Rendered as a partial view, without a layout, so the form can be placed inside an
            // existing page.
            return PartialView();
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Crear(RegistroClienteGrupoTarifarioViewModel model)
        {
            ResponseP response = new ResponseP();
            // On invalid input nothing is saved; state stays at its default and only the message
            // is returned.
            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                var Transaction = _grupoTarifarioBl.Crear(model);
                response.state = Transaction.State == TransactionState.Ok;
                response.message = Transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HttpGet]
        public ActionResult Editar(long id)
        {
            ViewBag.Id = id;
            // Loads the group into the same view model used for creation, so a single form shape
            // serves both create and edit.
            var Transaction = _grupoTarifarioBl.ConsultarPorId<RegistroClienteGrupoTarifarioViewModel>(id);
            if (Transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, Transaction.Message);
            return PartialView((RegistroClienteGrupoTarifarioViewModel)Transaction.Result);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult Editar(RegistroClienteGrupoTarifarioViewModel model)
        {
            ResponseP response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                // Editar replies in the same shape as Crear: state is true only when the
                // transaction is Ok, with the business layer's message.
                var Transaction = _grupoTarifarioBl.Editar(model);
                response.state = Transaction.State == TransactionState.Ok;
                response.message = Transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
