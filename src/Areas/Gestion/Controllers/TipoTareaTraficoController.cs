/*
 * Serves the management screens for traffic task types: a list page, a JSON feed of list rows,
 * create and edit forms delivered as partial views, their form posts, and a lookup of task-type
 * options for one traffic department. Every action goes through the single TipoTareaTraficoBl
 * built per controller instance from the current session, while department option lists come from
 * a fresh DepartamentoTraficoBl. Each business call returns a Transaction whose State and Message
 * decide the reply: form and page actions answer 500 on an Error state, and the post actions fold
 * the outcome into a ResponseP JSON body.
 */
using BL.Gestion;
using BL.General;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Areas.Gestion.Models.TipoTareaTrafico;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class TipoTareaTraficoController : Controller
    {
        /// <summary>
        /// Created in the constructor with the session model, so every call made through it in this
        /// request carries that session.
        /// </summary>
        TipoTareaTraficoBl _tipoSolicitud;

        public TipoTareaTraficoController()
        {
            _tipoSolicitud = new TipoTareaTraficoBl(Sesion.GetSesionModel());
        }

        /// <summary>
        /// Returns only the page shell; its rows are fetched afterwards through the POST overload.
        /// </summary>
        [HttpGet]
        public ActionResult Listar()
        {
            return View();
        }

        [HttpPost]
        [HasPermission("GES-TIPO_TAREA_TRAFICO_LISTAR")]
        public ActionResult Listar(RequestDT request)
        {
            // The request carries the paging and filtering input; the business layer maps each row
            // to TipoTareaTraficoViewModel and reports the total count.
            Transaction t = _tipoSolicitud.Listar<TipoTareaTraficoViewModel>(request);

            // The error text is copied before the state is checked, so a successful reply still
            // carries any message the transaction produced.
            ResponseDT response = new ResponseDT
            {
                error = t.Message
            };

            // On failure the client receives a 500 status with the transaction message instead of
            // a JSON body.
            if (t.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, t.Message);
            else
            {
                response.recordsTotal = t.RecordsTotal;
                response.data = t.Result;

                return Json(response, JsonRequestBehavior.AllowGet);
            }
        }

        [HttpGet]
        [HasPermission("GES-TIPO_TAREA_TRAFICO_CREAR")]
        public ActionResult Crear()
        {
            RegistroTipoTareaTraficoViewModel model = new RegistroTipoTareaTraficoViewModel();


            // Department options are loaded before the form is shown, so the view always receives
            // a filled dropdown list or the request ends with a 500.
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
        [HasPermission("GES-TIPO_TAREA_TRAFICO_CREAR")]
        public ActionResult Crear(RegistroTipoTareaTraficoViewModel model)
        {
            ResponseP response = new ResponseP();

            // Validation failures skip the business call and return only this message, leaving
            // state at its default.
            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                Transaction tCrearTipoSolicitud = _tipoSolicitud.Crear(model);

            // State is true only when the transaction reports Commited; any other state, not just
            // Error, counts as failure.
            response.state = tCrearTipoSolicitud.State == TransactionState.Commited;
            response.message = tCrearTipoSolicitud.Message;
        }

            return Json(response, JsonRequestBehavior.AllowGet);
        }


        [HasPermission("GES-TIPO_TAREA_TRAFICO_EDITAR")]
        public ActionResult Editar(long id)
        {
            ViewBag.Id = id;
            
            // Loads the stored record already shaped as the form model used by the edit view.
            Transaction tTipoSolicitud = _tipoSolicitud.ConsultarPorId<RegistroTipoTareaTraficoViewModel>(id);

            if (tTipoSolicitud.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, tTipoSolicitud.Message);
            else
            {
                // The model is captured here because the same Transaction variable is reused for
                // the department lookup below.
                var model = tTipoSolicitud.Result;

                DepartamentoTraficoBl departamentosTraficoBl = new DepartamentoTraficoBl();

                tTipoSolicitud = departamentosTraficoBl.ListarOpciones<SelectListItem>();

                if (tTipoSolicitud.State == TransactionState.Error)
                    return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, tTipoSolicitud.Message);
                else
                {
                    model.DepartamentosTrafico = tTipoSolicitud.Result;

                    return PartialView(model);
                }
            }

            
        }


        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-TIPO_TAREA_TRAFICO_EDITAR")]
        public ActionResult Editar(RegistroTipoTareaTraficoViewModel model)
        {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                // Same reply contract as Crear: validation message on a bad form, otherwise commit
                // flag plus the business message.
                Transaction tCrearTipoSolicitud = _tipoSolicitud.Editar(model);
                response.state = tCrearTipoSolicitud.State == TransactionState.Commited;
                response.message = tCrearTipoSolicitud.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }


        [HttpPost]
        public ActionResult ListarOpcionesPorDepartamento(long departamentoTraficoId)
        {
            // Returns only the task types that belong to the given traffic department, as option
            // items.
            Transaction t = _tipoSolicitud.ListarOpcionesPorDepartamentoTrafico<SelectListItem>(departamentoTraficoId);

            // Data and message are sent whatever the state, so the client must check state before
            // using data.
            ResponseP response = new ResponseP
            {
                state = t.State == TransactionState.Commited,
                data = t.Result,
                message = t.Message
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
