/*
 * Serves the management screens for administrative request types: a list page, a JSON feed of its
 * rows, create and edit forms returned as partial views, and the matching form posts. All record
 * work goes through one TipoSolicitudAdministratrivaBl built per controller instance from the
 * current session, and the forms also receive traffic department options from a new
 * DepartamentoTraficoBl. Each business call yields a Transaction; an Error state ends page and
 * form requests with a 500, while the posts report success or failure through a ResponseP JSON
 * object.
 */
using BL.Gestion;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Web.Mvc;
using BL.General;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class TiposSolicitudesAdministrativasController : Controller
    {
        /// <summary>
        /// Holds the session-bound business object shared by every action of this controller
        /// instance.
        /// </summary>
        TipoSolicitudAdministratrivaBl _tipoSolicitud;

        public TiposSolicitudesAdministrativasController()
        {
            _tipoSolicitud = new TipoSolicitudAdministratrivaBl(Sesion.GetSesionModel());
        }

        [HttpGet]
        [HasPermission("GES-TIPOS_SOLICITUDES_ADMINISTRATIVAS_LISTAR")]
        public ActionResult Listar()
        {
            // Renders the empty list page; rows arrive later from the POST Listar.
            return View();
        }

        [HttpPost]
        [HasPermission("GES-TIPOS_SOLICITUDES_ADMINISTRATIVAS_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            // Rows come back already projected to TipoSolicitudAdministrativaViewModel, together
            // with the total record count used for paging.
            Transaction t = _tipoSolicitud.Listar<TipoSolicitudAdministrativaViewModel>(request);

            // Message is assigned up front, so it appears in the JSON even when the call succeeds.
            ResponseDT response = new ResponseDT
            {
                error = t.Message
            };

            if (t.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, t.Message);
            else
            {
                // Only reached on a non-Error state; recordsTotal and data come straight from the
                // transaction.
                response.recordsTotal = t.RecordsTotal;
                response.data = t.Result;

                return Json(response, JsonRequestBehavior.AllowGet);
            }
        }

        [HttpGet]
        [HasPermission("GES-TIPOS_SOLICITUDES_ADMINISTRATIVAS_CREAR")]
        public ActionResult Crear()
        {
            RegistroTipoSolicitudAdmintrativaViewModel model = new RegistroTipoSolicitudAdmintrativaViewModel();


            // The create form needs the traffic department list; if loading it fails, no form is
            // rendered and a 500 is returned.
            DepartamentoTraficoBl departamentosTraficoBl = new DepartamentoTraficoBl();

            Transaction tDepartamentosTrafico = departamentosTraficoBl.ListarOpciones<SelectListItem>();

            if (tDepartamentosTrafico.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, tDepartamentosTrafico.Message);
            else
            {
                model.DepartamentosTrafico = tDepartamentosTrafico.Result;
                return PartialView(model);
            }
                
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-TIPOS_SOLICITUDES_ADMINISTRATIVAS_CREAR")]
        public ActionResult Crear(RegistroTipoSolicitudAdmintrativaViewModel model)
        {
            ResponseP response = new ResponseP();

            // An invalid form never reaches the business layer; the reply carries just this
            // message.
            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                Transaction tCrearTipoSolicitud = _tipoSolicitud.Crear(model);

            // Success means exactly the Commited state; anything else is reported as not done.
            response.state = tCrearTipoSolicitud.State == TransactionState.Commited;
            response.message = tCrearTipoSolicitud.Message;
        }

            return Json(response, JsonRequestBehavior.AllowGet);
        }


        [HasPermission("GES-TIPOS_SOLICITUDES_ADMINISTRATIVAS_EDITAR")]
        public ActionResult Editar(long id)
        {
            ViewBag.Id = id;
            
            // Fetches the record by id as the registration model so the edit form opens
            // pre-filled.
            Transaction tTipoSolicitud = _tipoSolicitud.ConsultarPorId<RegistroTipoSolicitudAdmintrativaViewModel>(id);

            if (tTipoSolicitud.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, tTipoSolicitud.Message);
            else
            {
                // Kept before the variable is overwritten by the department options call.
                var model = tTipoSolicitud.Result;

                DepartamentoTraficoBl departamentosTraficoBl = new DepartamentoTraficoBl();

                tTipoSolicitud = departamentosTraficoBl.ListarOpciones<SelectListItem>();

                if (tTipoSolicitud.State == TransactionState.Error)
                    return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, tTipoSolicitud.Message);
                else
                {
                    model.DepartamentosTrafico = tTipoSolicitud.Result;

                    // The partial view gets the stored record plus the department options.
                    return PartialView(model);
                }
            }

            
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-TIPOS_SOLICITUDES_ADMINISTRATIVAS_EDITAR")]
        public ActionResult Editar(RegistroTipoSolicitudAdmintrativaViewModel model)
        {
            ResponseP response = new ResponseP();

            // Mirrors Crear: form validation first, then the business edit, then a JSON reply with
            // state and message.
            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                Transaction tCrearTipoSolicitud = _tipoSolicitud.Editar(model);
                response.state = tCrearTipoSolicitud.State == TransactionState.Commited;
                response.message = tCrearTipoSolicitud.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
