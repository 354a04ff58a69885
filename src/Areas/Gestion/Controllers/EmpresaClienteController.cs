/*
 * Serves a company's client pages: a menu showing the company's name and logo, a client list with
 * a JSON paging endpoint, a client detail view and a JSON list of client options. Each business
 * call reports through a transaction with a state and a message. Failed page loads become a 500
 * status, and failed JSON calls carry the message back to the caller.
 */
using System.Web;
using System.Web.Mvc;
using BL.Gestion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Helpers;


namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class EmpresaClienteController : Controller
    {
        private EmpresaClientesBl _empresaclienteBl;

        public EmpresaClienteController()
        {
            _empresaclienteBl = new EmpresaClientesBl();
        }

        [HasPermission("GES-EMPRESA_CLIENTE_MENU")]
        public ActionResult Menu(long id)
        {
            var empresa = new EmpresaBl(null);
            // The company data comes from a separate business object built for this request with a
            // null argument.
            var transaction = empresa.ConsultarNombreLogo<MenuEmpresaClienteViewModel>(id);
            if (transaction.State == TransactionState.Failed)
                                    return new HttpStatusCodeResult(500, transaction.Message);
            var model = transaction.Result as MenuEmpresaClienteViewModel;
            // EmpresaId is set from the route id after the load, so the view always has the
            // requested company id.
            model.EmpresaId = id;
            return View(model);
        }

        [HasPermission("GES-EMPRESA_CLIENTE_LISTAR")]
        public ActionResult Listar(long id)
        {
            var model = new ListarEmpresaClienteViewModel
            {
                EmpresaId = id
            };
            return View(model);
        }

        [HttpPost]
        [HasPermission("GES-EMPRESA_CLIENTE_LISTAR")]
        public ActionResult Listar(long id, RequestDT request)
        {
            var transaction = _empresaclienteBl.Listar<ClienteViewModel>(id, request);
            var response = new ResponseDT()
            {
                error = transaction.Message
            };
            if (transaction.State == TransactionState.Failed) return Json(response, JsonRequestBehavior.DenyGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.DenyGet);
        }        
        
        [HasPermission("GES-EMPRESA_CLIENTE_VER")]
        public ActionResult Ver(long id)
        {
            // The same id is used both to look up the client record and as the EmpresaId the view
            // receives.
            var transaction = _empresaclienteBl.Consultar<VerEmpresaClientesViewModel>(id);
            if (transaction.State == TransactionState.Failed)
                return new HttpStatusCodeResult(500, transaction.Message);
            var model = transaction.Result as VerEmpresaClientesViewModel;
            model.EmpresaId = id;
            return View(model);
        }

        [HttpPost]
        public ActionResult ListarOpcionesPorEmpresa(long id)
        {
            var dbTransaction = _empresaclienteBl.ListarOpcionesPorEmpresa<SelectListItem>(id);
            // Unlike the paged lists, this answers with a ResponseP that holds the message, a
            // state flag that is true only on Success and the data, which is sent even when the
            // call fails.
            var response = new ResponseP()
            {
                message = dbTransaction.Message,
                state = dbTransaction.State == TransactionState.Success ? true : false,
                data = dbTransaction.Result
            };
            return Json(response, JsonRequestBehavior.DenyGet);
        }
    }
}
