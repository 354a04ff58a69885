/*
 * Handles the screens for pending traffic requests. GET actions build views or partial views
 * holding dropdown lists and a request id, and their POST counterparts validate the bound model,
 * stamp it with the session user's id where needed, and pass it to a business-layer object. Each
 * business-layer call returns a Transaction. The actions turn its State, Message, Result and, for
 * grid listings, RecordsTotal into JSON: a ResponseP for form posts or a ResponseDT for paged
 * table requests. The business-layer instance is built in the constructor from the session model.
 */
using BL.Trafico;
using PPE.Utils;
using SelraVia.Areas.Trafico.Models;
using System.Collections.Generic;
using System.Web.Mvc;

namespace SelraVia.Areas.Trafico.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class TraficoPendienteController : Controller
    {
        /// <summary>
        /// Business-layer gateway used by every action except the GET of CrearResponsable, which
        /// builds its own TraficoClienteBl.
        /// </summary>
        private TraficoPendienteBl _TraficoPendienteBl;

        public TraficoPendienteController()
        {
            // The session model is read once here, at construction, and the actions below use that
            // captured session rather than reading it again.
            _TraficoPendienteBl = new TraficoPendienteBl(Sesion.GetSesionModel());

        }

        /// <summary>
        /// Fills the department, group and state dropdowns from three separate lookups and returns
        /// the create form as a partial view. Only the Result of each lookup is read.
        /// </summary>
        [HasPermission("TRA-TRAFICO_CLIENTE_CREAR")]
        public ActionResult Crear()
        {
            var model = new TraficoPendienteViewModel();
            var rta1 = _TraficoPendienteBl.ConsultarDepartamentos<SelectListItem>();
            model.ListaDeptos = rta1.Result;

            var rta2 = _TraficoPendienteBl.ConsultarGrupos<SelectListItem>();
            model.ListaGrupos = rta2.Result;

            Transaction rta3 = _TraficoPendienteBl.ConsultarEstados<SelectListItem>();
            model.ListaEstados = rta3.Result;

            return PartialView(model);
        }

        [HttpPost]
        [HasPermission("TRA-TRAFICO_CLIENTE_CREAR")]
        public ActionResult Crear(TraficoPendienteViewModel model)
        {
            // On invalid input only message is set, so state keeps the default of a new ResponseP
            // and the business layer is not called.
            var response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {

                // The user id comes from the session, replacing any UsuarioId value the client
                // posted.
                model.UsuarioId = Sesion.GetId();

                Transaction rta = _TraficoPendienteBl.Crear(model);

                long id = rta.Result;
                // state is true only for TransactionState.Ok. The business-layer message is
                // returned whether the call succeeded or failed.
                response.state = (rta.State == TransactionState.Ok);
                response.message = rta.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Loads the same three lookups as Crear, then the record for id, and attaches the lists to
        /// that record before rendering it.
        /// </summary>
        [HasPermission("TRA-TRAFICO_CLIENTE_EDITAR")]
        public ActionResult Editar(long id)
        {
            var rta1 = _TraficoPendienteBl.ConsultarDepartamentos<SelectListItem>();

            var rta2 = _TraficoPendienteBl.ConsultarGrupos<SelectListItem>();

            var rta3 = _TraficoPendienteBl.ConsultarEstados<SelectListItem>();

            var rta = _TraficoPendienteBl.Editar<TraficoPendienteViewModel>(id);
            // Declaring the model dynamic lets the lists and IdSolicitud be assigned to whatever
            // Result holds without a cast. Any member that object lacks fails at runtime with a
            // binder exception.
            dynamic model = rta.Result;
            model.ListaDeptos = rta1.Result;
            model.ListaGrupos = rta2.Result;
            model.ListaEstados = rta3.Result;

            // IdSolicitud is set from the requested id after loading, so the form posts back the
            // id that was asked for.
            model.IdSolicitud = id;
            return PartialView(model);
        }

        /// <summary>
        /// Same flow as the Crear post: validate, take the user id from the session, then pass the
        /// business layer's outcome and message back as JSON.
        /// </summary>
        [HttpPost]
        [HasPermission("TRA-TRAFICO_CLIENTE_EDITAR")]
        public ActionResult Editar(TraficoPendienteViewModel model)
        {
            var response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {

                model.UsuarioId = Sesion.GetId();

                Transaction rta = _TraficoPendienteBl.Editar(model);
                long id = rta.Result;
                response.state = (rta.State == TransactionState.Ok);
                response.message = rta.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The filter view needs only the group list. States are not loaded for this page.
        /// </summary>
        [HasPermission("TRA-TRAFICO_CLIENTE_LISTAR")]
        public ActionResult Listar()
        {
            var model = new TraficoPendienteViewModel();
            var rta1 = _TraficoPendienteBl.ConsultarGrupos<SelectListItem>();
            List<SelectListItem> listaEstados = new List<SelectListItem>();
            listaEstados = rta1.Result;
            model.ListaGrupos = listaEstados;
            return View(model);
        }

        /// <summary>
        /// Returns paged grid data filtered by state id, the selected group ids and the session
        /// user, with RequestDT carrying the grid's paging request.
        /// </summary>
        [HttpPost]
        [HasPermission("TRA-TRAFICO_CLIENTE_LISTAR")]
        public ActionResult Listar(long estadoId, int[] grupoId, RequestDT request)
        {
            // Value throws InvalidOperationException when the session yields no id.
            long? usuarioId = Sesion.GetId();
            var transaction = _TraficoPendienteBl.Listar<ListaSolicitudesViewModel, TraficoClienteReponsableViewModel>(estadoId, grupoId, usuarioId.Value, request);
            // error is filled before the state is checked, so a successful response also carries
            // whatever message the layer returned.
            var response = new ResponseDT { error = transaction.Message };
            // On Error only the message is sent. recordsTotal and data stay at their defaults.
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the contacts grid shell for one request. The rows are fetched by the POST
        /// overload below.
        /// </summary>
        [HasPermission("TRA-TRAFICO_CLIENTE_LISTAR")]
        public ActionResult ListarContactos(long solicitudId)
        {
            var model = new ListarContactosSolicitudViewModel();
            model.SolicitudId = solicitudId;
            return PartialView(model);
        }

        [HttpPost]
        [HasPermission("TRA-TRAFICO_CLIENTE_LISTAR")]
        public ActionResult ListarContactos(long solicitudId, RequestDT request)
        {
            long? usuarioId = Sesion.GetId();
            // Contacts are looked up by request id alone, and RequestDT supplies the paging.
            var transaction = _TraficoPendienteBl.ListarContactos<ListarContactosSolicitudViewModel>(solicitudId, request);
            var response = new ResponseDT { error = transaction.Message };
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }





        /// <summary>
        /// Deletes a contact by id and reports the outcome and message as a ResponseP.
        /// </summary>
        [HttpPost]
        [HasPermission("TRA-TRAFICO_CLIENTE_ELIMINAR")]
        public ActionResult EliminarContacto(long id)
        {
            var response = new ResponseP();
            var rta = _TraficoPendienteBl.EliminarContacto(id);
            response.state = (rta.State == TransactionState.Ok);
            response.message = rta.Message;
            return Json(response, JsonRequestBehavior.AllowGet);
        }


        /// <summary>
        /// Returns an empty contact form tied to the request id, which the form posts back.
        /// </summary>
        public ActionResult CrearContacto(long id)
        {
            var model = new TraficoClienteCrearContactoViewModel();
            model.IdSolicitud = id;
            return PartialView(model);
        }


        /// <summary>
        /// Besides model validation, this post requires the anti-forgery token rendered with the
        /// form.
        /// </summary>
        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("TRA-TRAFICO_CLIENTE_EDITAR")]
        public ActionResult CrearContacto(TraficoClienteCrearContactoViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                Transaction rta = _TraficoPendienteBl.CrearContacto(model);
                response.state = (rta.State == TransactionState.Ok);
                response.message = rta.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Serves contact search by term. Each row is read dynamically and mapped to a Text/Value
        /// pair from NombreCompleto and Id, and an empty result yields an empty JSON array.
        /// </summary>
        [HttpPost]
        public ActionResult BuscarContacto(string term)
        {
            var rta = _TraficoPendienteBl.BuscarContacto<TraficoClienteBuscarContactoViewModel>(term);
            var model = new List<ListarContactoViewModel>();
            foreach (dynamic fila in rta.Result)
            {
                model.Add(new ListarContactoViewModel
                {
                    Text = fila.NombreCompleto,
                    Value = fila.Id
                });
            }
            return Json(model, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// The request id goes both into ViewBag and into the model, so the view can read it either
        /// way.
        /// </summary>
        public ActionResult CrearStatus(long id)
        {
            var model = new TraficoClienteCrearStatusViewModel();
            ViewBag.IdSolicitud = id;
            model.IdSolicitud = id;
            return PartialView(model);
        }

        [HttpPost]
        [HasPermission("TRA-TRAFICO_CLIENTE_EDITAR")]
        public ActionResult CrearStatus(TraficoClienteCrearStatusViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                long? usuarioId = Sesion.GetId();
                // Value throws when the session has no id. Otherwise the status is recorded
                // against the current user.
                model.UsuarioId = usuarioId.Value;
                Transaction rta = _TraficoPendienteBl.CrearStatus(model);

                response.state = (rta.State == TransactionState.Ok);
                response.message = rta.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Lists people who are not users through a TraficoClienteBl built with a null argument
        /// instead of the session model. An Error from that call returns HTTP 500 with the message
        /// instead of the form.
        /// </summary>
        public ActionResult CrearResponsable(long id)
        {
            var model = new TraficoClienteCrearResponsableViewModel();
            var _TraficoClienteBl = new TraficoClienteBl(null);
            var rta = _TraficoClienteBl.ListarOpcionesPersonasNoUsuarios<SelectListItem>();
            if (rta.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, rta.Message);
            // Nombre holds the dropdown options, not a single name.
            model.Nombre = rta.Result;
            ViewBag.IdSolicitud = id;
            model.IdSolicitud = id;
            return PartialView(model);
        }

        [HttpPost]
        [HasPermission("TRA-TRAFICO_CLIENTE_EDITAR")]
        public ActionResult CrearResponsable(TraficoClienteCrearResponsableViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                long? usuarioId = Sesion.GetId();
                // The model goes to the business layer as posted. UsuarioId is not stamped here as
                // it is in CrearStatus and CrearObservacion.
                Transaction rta = _TraficoPendienteBl.CrearResponsable(model);
                response.state = (rta.State == TransactionState.Ok);
                response.message = rta.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the status history shell for a request. The grid rows come from the POST
        /// overload.
        /// </summary>
        public ActionResult ListarHistoricoStatus(long solicitudId)
        {
            var model = new TraficoClienteHistoricoStatusViewModel();
            model.SolicitudId = solicitudId;
            ViewBag.IdSolicitud = solicitudId;
            return PartialView(model);
        }

        [HttpPost]
        public ActionResult ListarHistoricoStatus(long solicitudId, RequestDT request)
        {
            long? usuarioId = Sesion.GetId();
            // Status history is fetched by request id with the grid's paging request.
            var transaction = _TraficoPendienteBl.HistoricoStatus<TraficoClienteHistoricoStatusViewModel>(solicitudId, request);
            var response = new ResponseDT { error = transaction.Message };
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Same pattern as CrearStatus: the request id is placed in both ViewBag and the model.
        /// </summary>
        public ActionResult CrearObservacion(long id)
        {
            var model = new TraficoClienteCrearObservacionViewModel();
            ViewBag.IdSolicitud = id;
            model.IdSolicitud = id;
            return PartialView(model);
        }

        [HttpPost]
        [HasPermission("TRA-TRAFICO_CLIENTE_EDITAR")]
        public ActionResult CrearObservacion(TraficoClienteCrearObservacionViewModel model)
        {
            var response = new ResponseP();
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                long? usuarioId = Sesion.GetId();
                // Value throws when the session has no id. The observation is stored under the
                // current user.
                model.UsuarioId = usuarioId.Value;
                Transaction rta = _TraficoPendienteBl.CrearObservacion(model);

                response.state = (rta.State == TransactionState.Ok);
                response.message = rta.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Returns the observation history shell. Its rows are loaded by the POST overload with the
        /// same request id.
        /// </summary>
        public ActionResult ListarHistoricoObservacion(long solicitudId)
        {
            var model = new TraficoClienteHistoricoObservacionViewModel();
            model.SolicitudId = solicitudId;
            ViewBag.IdSolicitud = solicitudId;
            return PartialView(model);
        }

        [HttpPost]
        public ActionResult ListarHistoricoObservacion(long solicitudId, RequestDT request)
        {
            long? usuarioId = Sesion.GetId();
            // Observation history is paged like the other grids, with an Error returning only the
            // message.
            var transaction = _TraficoPendienteBl.HistoricoObservacion<TraficoClienteHistoricoObservacionViewModel>(solicitudId, request);
            var response = new ResponseDT { error = transaction.Message };
            if (transaction.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = transaction.RecordsTotal;
            response.data = transaction.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Changes a request's state. Unlike the other posts, ModelState is not checked, so the
        /// bound model goes straight to the business layer and its result is returned as a
        /// ResponseP.
        /// </summary>
        [HttpPost]
        [HasPermission("TRA-TRAFICO_CLIENTE_EDITAR")]
        public ActionResult CambiarEstado(CambiarEstadoClienteViewModel model)
        {
            Transaction rta = _TraficoPendienteBl.CambiarEstado(model);
            ResponseP responseP = new ResponseP { state = (rta.State == TransactionState.Ok), message = rta.Message };
            return Json(responseP, JsonRequestBehavior.AllowGet);
        }
    }
}
