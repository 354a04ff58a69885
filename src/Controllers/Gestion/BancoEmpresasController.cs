/*
 * Serves list, create and edit screens keyed by a parent id by handing each request to a
 * BancoEmpresasBl and reshaping the Transaction it returns. GET actions only put the id in ViewBag
 * and render a view. POST list actions answer with a ResponseDT whose error always carries the
 * business message, and whose recordsTotal and data are filled only when the call did not fail.
 * Create and edit answer with a ResponseP holding the message and a flag that is true only on
 * Success.
 */
using SelraVia.Areas.Gestion.Controllers;

using SelraVia.Controllers;

using PPE.Utils;

using System.Web;

using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class BancoEmpresasController : Controller
    {
        /// <summary>
        /// One business-layer instance per controller object, built in the constructor and shared
        /// by every action.
        /// </summary>
        private BL.Gestion.BancoEmpresasBl _BancoEmpresasBl;

        public BancoEmpresasController()
        {
            _BancoEmpresasBl = new BL.Gestion.BancoEmpresasBl();
        }

        #region Listar
        public ActionResult Listar(long id)
        {
            ViewBag.Id = id;
            return View();
        }

        [HttpPost]
        public ActionResult Listar(RequestDT request, long id)
        {
            Transaction result = _BancoEmpresasBl.Listar<Models.BancoEmpresasViewModel>(request, id);

            ResponseDT response = new ResponseDT
            {
                error = result.Message
            };

            if (result.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            // Reached only when State is not Error, so a failed list returns just the error text
            // with no totals or rows.
            response.recordsTotal = result.RecordsTotal;
            response.data = result.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Crear
        public ActionResult Crear(long id)
        {
            ViewBag.Id = id;
            return View();
        }

        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult Crear(Models.CrearBancoEmpresasViewModel model)
        {
            // An invalid form adds a summary error and falls through to re-render the view with
            // the posted model. A valid one always gets JSON, with state true only when the
            // business call reports Success.
            if (!ModelState.IsValid)
                ModelState.AddModelError("Error", "Debes diligenciar el formulario correctamente.");
            else
            {
                Transaction result = _BancoEmpresasBl.Crear(model);
                ResponseP response = new ResponseP
                {
                    message = result.Message,
                    state = result.State == TransactionState.Success
                };

                return Json(response, JsonRequestBehavior.AllowGet);
            }
            return View(model);
        }
        #endregion

        #region Editar
        [HttpPost]
        public ActionResult Editar(Models.EditarBancoEmpresasViewModel model)
        {
            Transaction result = _BancoEmpresasBl.Editar(model);
            ResponseP response = new ResponseP
            {
                message = result.Message,
                state = result.State == TransactionState.Success
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region Asignacion Empresa/Cuenta
        [HttpPost]
        public ActionResult ListarEmpresasNoAsignadas(long id,RequestDT request)
        {
            // Takes id before request, the reverse of Listar; MVC binds parameters by name, so the
            // order does not affect binding.
            Transaction result = _BancoEmpresasBl.ListarEmpresasNoAsignadas<Models.ListarEmpresasViewModel>(id,request);

            ResponseDT response = new ResponseDT
            {
                error = result.Message
            };

            if (result.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = result.RecordsTotal;
            response.data = result.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }        
        #endregion
    }
}
