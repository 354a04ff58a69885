/*
 * Serves the user comparison page. A GET action returns an empty view model for the page. A POST
 * action asks ComparativoUsuarioBl for one page of table rows for a date and a table request, and
 * wraps them in a ResponseDT returned as JSON.
 */
using System.Web.Mvc;
using BL.HorasHombre;
using PPE.Utils;
using SelraVia.Areas.HorasHombre.Models;

namespace SelraVia.Areas.HorasHombre.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class ComparativoUsuarioController : Controller
    {
        private ComparativoUsuarioBl _comparativoUsuarioBl;

        public ComparativoUsuarioController()
        {
            _comparativoUsuarioBl = new ComparativoUsuarioBl();
        }

        public ActionResult Listar()
        {
            var model = new ComparativoUsuarioViewModel();

            return View(model);
        }

        [HttpPost]
        public ActionResult Listar(string fecha, RequestDT request)
        {
            var data = _comparativoUsuarioBl.Listar<TablaComparativaViewModel, HorasRegistradas>(fecha, request);
            var response = new ResponseDT { error = data.Message };

            // On an error state only the business layer's message goes back in error, with
            // recordsTotal and data left unset.
            if (data.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = data.RecordsTotal;
            response.data = data.Result;
            return Json(response, JsonRequestBehavior.AllowGet);

        }
    }
}
