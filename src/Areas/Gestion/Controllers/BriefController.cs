/*
 * Serves the brief pages and their JSON endpoints, each action gated by a HasPermission code. GET
 * actions build view models, some filling question-type dropdowns from TipoPreguntaBriefBl, and
 * answer HTTP 500 with the business message when a lookup fails. List POSTs answer with ResponseDT
 * carrying error, recordsTotal and data. Form POSTs check the anti-forgery token and ModelState,
 * then call BriefBl and answer with ResponseP state and message.
 */
using BL.Gestion;
using BL.General;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Controllers;
using PPE.Utils;
using System.Web;
using System.Web.Mvc;
using System.Web.Util;

namespace SelraVia.Areas.Gestion.Controllers
{
    [System.Web.Mvc.Authorize]
    [AuthorizeP]
    public class BriefController : Controller
    {
        /// <summary>
        /// Single business-layer object used by every action below, created once in the
        /// constructor.
        /// </summary>
        private BriefBl _briefBl;
        public BriefController()
        {
            _briefBl = new BriefBl();
        }

        #region BRIEF

        #region LISTAR

        /// <summary>
        /// Only seeds the page with UnidadNegocioId from the route; the rows are fetched afterwards
        /// through the POST overload.
        /// </summary>
        [HasPermission("GES-BRIEF_LISTAR")]
        public ActionResult Listar(long id)
        {
            var model = new ListarBriefViewModel()
            {
                UnidadNegocioId = id
            };
            return View(model);
        }

        [HasPermission("GES-BRIEF_LISTAR")]
        [HttpPost]
        public ActionResult Listar(long id, RequestDT request)
        {
            // Hands the route id and the bound RequestDT to BriefBl, which returns rows already
            // shaped as BriefViewModel plus a total count.
            var transaction = _briefBl.Listar<BriefViewModel>(id, request);


            // error is filled before the state is checked, so even a successful reply carries
            // whatever message BriefBl set.
            var response = new ResponseDT()
            {
                error = transaction.Message
            };

            // On failure the client gets only the error text; recordsTotal and data are left
            // unset.
            if (transaction.State == TransactionState.Error) return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }


        #endregion
        
        #region CREAR


        /// <summary>
        /// Seeds the create page with UnidadNegocioId from the route; nothing is loaded from
        /// BriefBl here.
        /// </summary>
        [HasPermission("GES-BRIEF_CREAR")]
        public ActionResult Crear(long id)
        {
            var model = new CrearBriefViewModel()
            {
                UnidadNegocioId = id
            };
            return View(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-BRIEF_CREAR")]
        public ActionResult Crear(CrearBriefViewModel model)
        {
            // One reply object serves both branches; its state is set only in the valid branch.
            var response = new ResponseP();

            // Invalid input never reaches BriefBl; the client gets a fixed message and state is
            // never set to true.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _briefBl.Crear(model);
                // Only TransactionState.Ok maps to success; every other state is reported as
                // failure along with BriefBl's message.
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region CREAR PREGUNTA

        /// <summary>
        /// Supplies the question-type options for a new question's partial form; unlike
        /// CrearPreguntaEditar, no id goes into the model.
        /// </summary>
        [HasPermission("GES-BRIEF_CREAR")]
        public ActionResult CrearPregunta()
        {
            var briefPreguntaTipoBl = new BL.Parametrizacion.TipoPreguntaBriefBl();
            var transaction = briefPreguntaTipoBl.ListarOpciones<SelectListItem>();
            // A failed option lookup becomes HTTP 500 with the business message as the status
            // description.
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);

            var model = new CrearPreguntaBriefViewModel()
            {
                ListaTiposPreguntas = transaction.Result
            };
            return PartialView(model);
        }
        
        #endregion

        #region EDITAR

        [HasPermission("GES-BRIEF_EDITAR")]
        public ActionResult Editar(long id)
        {
            // Loads the brief by id, already mapped to EditarBriefViewModel.
            var transaction = _briefBl.Consultar<EditarBriefViewModel>(id);
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);

            // The as cast yields null instead of throwing when Result has another type.
            var model = transaction.Result as EditarBriefViewModel;
            return View(model);
        }

        #endregion

        #region LISTAR PREGUNTA

        /// <summary>
        /// Gated by the EDITAR code rather than LISTAR; the reply shape and the error handling
        /// match the Listar POST.
        /// </summary>
        [HasPermission("GES-BRIEF_EDITAR")]
        [HttpPost]
        public ActionResult ListarPreguntas(long id, RequestDT request)
        {
            var transaction = _briefBl.ListarPreguntas<PreguntaBriefViewModel>(id, request);

            var response = new ResponseDT
            {
                error = transaction.Message
            };

            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        #endregion
        

        #region EDITAR BRIEF
       
        
        /// <summary>
        /// Same validate, call, report pattern as Crear, sending the model to BriefBl.Editar.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-BRIEF_EDITAR")]
        public ActionResult Editar(EditarBriefViewModel model)
        {
            var response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                var transaction = _briefBl.Editar(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region CREAR PREGUNTA BRIEF
       

        /// <summary>
        /// Like CrearPregunta, but also stamps the route id into BriefId before rendering the
        /// partial form.
        /// </summary>
        [HasPermission("GES-BRIEF_EDITAR")]
        public ActionResult CrearPreguntaEditar(long id)
        {
            var briefPreguntaTipoBl = new BL.Parametrizacion.TipoPreguntaBriefBl();
            var transaction = briefPreguntaTipoBl.ListarOpciones<SelectListItem>();
            if (transaction.State == TransactionState.Error) return new HttpStatusCodeResult(500, transaction.Message);

            var model = new CrearPreguntaEditarBriefViewModel()
            {
                ListaTiposPreguntas = transaction.Result,
                BriefId = id
            };
            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-BRIEF_EDITAR")]
        public ActionResult CrearPreguntaEditar(CrearPreguntaEditarBriefViewModel model)
        {
            var response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                // Adds the question through BriefBl.CrearPregunta and reports its state and
                // message.
                var transaction = _briefBl.CrearPregunta(model);
                response.state = transaction.State == TransactionState.Ok;
                response.message = transaction.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region EDITAR PREGUNTA
      
        [HasPermission("GES-BRIEF_EDITAR")]
        public ActionResult EditarPregunta(long id)
        {
            // Two lookups in order, the question itself and then the type options; either one
            // failing stops with HTTP 500.
            var transaction = _briefBl.ConsultarPregunta<EditarPreguntaBriefViewModel>(id);

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);


            var model = transaction.Result as EditarPreguntaBriefViewModel;

            var briefPreguntaTipoBl = new BL.Parametrizacion.TipoPreguntaBriefBl();
            // The same variable is reused here, so the question must already be held in model
            // before this call.
            transaction = briefPreguntaTipoBl.ListarOpciones<SelectListItem>();

            if (transaction.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, transaction.Message);

            // Options are attached after loading, so the dropdown is filled on the edited
            // question's own model.
            model.ListaTiposPreguntas = transaction.Result;

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-BRIEF_EDITAR")]
        public ActionResult EditarPregunta(EditarPreguntaBriefViewModel model)
        {
            var response = new ResponseP();


            if (!ModelState.IsValid)
                response.message = "Debe diligenciar el formulario correctamente.";
            else
            {
                var transaction = _briefBl.EditarPregunta(model);
                response.message = transaction.Message;
                response.state = transaction.State == TransactionState.Ok;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        #endregion

        #region ELIMINAR PREGUNTA
        
        /// <summary>
        /// Skips ModelState because only the route id is bound; unlike the other POSTs it also
        /// returns transaction.Result in data.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("GES-BRIEF_ELIMINAR")]
        public ActionResult EliminarPregunta(long id)
        {

            var transaction = _briefBl.EliminarPregunta(id);

            var response = new ResponseP
            {
                data = transaction.Result,
                state = transaction.State == TransactionState.Ok,
                message = transaction.Message
            };

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region CAMBIAR ESTADO
        /// <summary>
        /// Changes a brief's state from the bound CambiarEstadoBriefViewModel using the same
        /// validate, call, report pattern, under the EDITAR code.
        /// </summary>
        [HasPermission("GES-BRIEF_EDITAR")]
        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CambiarEstado(CambiarEstadoBriefViewModel model)
        {
            var response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debe diligenciar los campos correctamente.";
            else
            {
                var transaction = _briefBl.CambiarEstado(model);
                response.message = transaction.Message;
                response.state = transaction.State == TransactionState.Ok;
            }

            return Json(response, JsonRequestBehavior.AllowGet);


        }
        #endregion

        #endregion




    }
}
