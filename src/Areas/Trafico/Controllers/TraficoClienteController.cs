/*
 * Serves the screens for client traffic requests: GET actions build a view model and return a
 * partial or full view, and POST actions pass the bound model to the business-logic object and
 * return JSON. Each business call returns a Transaction whose State, Message, Result and
 * RecordsTotal are copied into the response. Command actions answer with ResponseP (state flag
 * plus message). Grid actions answer with ResponseDT (error, recordsTotal, data), driven by the
 * paging and search request in RequestDT. Several commands put the session user id on the model
 * before the business call, so the acting user comes from the session rather than the form.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using SelraVia;
using BL.Trafico;
using PPE.Utils;
using SelraVia.Areas.Trafico.Models;
using SelraVia.Models;

namespace SelraVia.Areas.Trafico.Controllers
{
    /// <summary>
    /// Authorize rejects unauthenticated requests before any action runs; the HasPermission
    /// attributes on individual actions add per-action permission codes on top of this.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class TraficoClienteController : Controller
    {
        #region PROPERTIES AND CONSTRUCTORS
        /// <summary>
        /// One business-logic instance, built when the controller is constructed and used by every
        /// action except the GET of CrearResponsable.
        /// </summary>
        private BL.Trafico.TraficoClienteBl _TraficoClienteBl;
                
        public TraficoClienteController()
        {
            // The session model is read once, here, and handed to the business layer, so the
            // business calls below work with the session as it was when the controller was
            // created.
            _TraficoClienteBl = new TraficoClienteBl(Sesion.GetSesionModel());
        }
        #endregion

        #region INDEX
        [HasPermission("TRA-TRAFICO_CLIENTE_CREAR")]
        public ActionResult Crear()
        {
            TraficoClienteViewModel model = new TraficoClienteViewModel();

            // Transaction.Result is dynamic, so assigning it to the model's list properties is
            // converted at run time. State is not inspected for these lookups.
            Transaction Deptos = _TraficoClienteBl.ConsultarDepartamentos<SelectListItem>();
            model.ListaDeptos = Deptos.Result;

            Transaction Grupos = _TraficoClienteBl.ConsultarGrupos<SelectListItem>();
            model.ListaGrupos = Grupos.Result;

            Transaction Estados = _TraficoClienteBl.ConsultarEstados<SelectListItem>();
            model.ListaEstados = Estados.Result;

            return PartialView(model);
        }


        [HttpPost]
        [HasPermission("TRA-TRAFICO_CLIENTE_CREAR")]
        public ActionResult Crear(TraficoClienteViewModel model)
        {
            ResponseP response = new ResponseP();

            // When validation fails, the business layer is not called and the JSON carries only
            // this message, with state left at ResponseP's default.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // The creating user is taken from the session and overwrites any value posted in
                // the form.
                model.UsuarioId =  Sesion.GetId();

                Transaction t = new Transaction();

                t = _TraficoClienteBl.Crear(model);

                long SolicitudId = (long)t.Result;

                // state is true only when the business layer reports Ok; any other state goes back
                // to the client as false together with the business message.
                response.state = t.State == TransactionState.Ok;
                response.message = t.Message;
            }

            // AllowGet lets MVC serialize JSON for this action regardless of the HTTP verb.
            return Json(response, JsonRequestBehavior.AllowGet);
        }


        [HasPermission("TRA-TRAFICO_CLIENTE_EDITAR")]
        public ActionResult Editar(long id)
        {
            // The three lookup lists are loaded before the record, so the edit form offers the
            // same department, group and state choices as Crear.
            Transaction Deptos = _TraficoClienteBl.ConsultarDepartamentos<SelectListItem>();
            Transaction Grupos = _TraficoClienteBl.ConsultarGrupos<SelectListItem>();
            Transaction Estados = _TraficoClienteBl.ConsultarEstados<SelectListItem>();

            // Loads the existing request as a TraficoClienteViewModel. Because result is dynamic,
            // the property assignments below are bound at run time and fail then if Result lacks
            // them.
            Transaction t = _TraficoClienteBl.Editar<TraficoClienteViewModel>(id);

            dynamic result = t.Result;            
            result.ListaDeptos = Deptos.Result;
            result.ListaGrupos = Grupos.Result;
            result.ListaEstados = Estados.Result;
            // The route id is written onto the model so the edit form can post back which request
            // it belongs to.
            result.IdSolicitud = id;

            return PartialView(result);
        }


        [HttpPost]
        [HasPermission("TRA-TRAFICO_CLIENTE_EDITAR")]
        public ActionResult Editar(TraficoClienteViewModel model)
        {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                // As in Crear, the editing user comes from the session, not from the posted form.
                model.UsuarioId = Sesion.GetId();
                Transaction t = _TraficoClienteBl.Editar(model);
                long SolicitudId = (long)t.Result;
                response.state = t.State == TransactionState.Ok;
                response.message = t.Message;
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }


        [HasPermission("TRA-TRAFICO_CLIENTE_LISTAR")]
        public ActionResult Listar()
        {
            // The list page only needs the group options for its filter; the rows themselves come
            // later from the POST Listar through the grid request.
            TraficoClienteViewModel u = new TraficoClienteViewModel();

            Transaction t = new Transaction();
            List<SelectListItem> ListaGrupos = new List<SelectListItem>();
            t = _TraficoClienteBl.ConsultarGrupos<SelectListItem>();
            ListaGrupos = t.Result;
            u.ListaGrupos = ListaGrupos;

            return View(u);
        }


        [HttpPost]
        [HasPermission("TRA-TRAFICO_CLIENTE_LISTAR")]
        public ActionResult Listar(long estadoId, int[] grupoId, RequestDT request)
        {
            // Value throws InvalidOperationException when the session has no user id, so this
            // action requires a logged-in session user.
            Nullable<long> userId = Sesion.GetId();

            // Filters requests by state, by the selected group ids and by the current user, with
            // paging taken from the grid request; the two type arguments are the row shapes the
            // business layer maps into.
            Transaction t = _TraficoClienteBl.Listar<ListaSolicitudesViewModel, TraficoClienteReponsableViewModel>(estadoId, grupoId, userId.Value, request);

            ResponseDT response = new ResponseDT
            {
                error = t.Message
            };

            // error is filled before the state check, so on success the client also receives
            // whatever Message the transaction carries.
            if (t.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            // recordsTotal and data are set only on success; on error the grid gets the message
            // with these left at their defaults.
            response.recordsTotal = t.RecordsTotal;
            response.data = t.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region LISTAR CONTACTOS
        [HasPermission("TRA-TRAFICO_CLIENTE_LISTAR")]
        public ActionResult ListarContactos(long solicitudId)
        {
            // The partial view receives only the request id; its grid loads the contacts by
            // posting to the overload below.
            ListarContactosSolicitudViewModel model = new ListarContactosSolicitudViewModel();
            model.SolicitudId = solicitudId;
            return PartialView(model);
        }


        [HttpPost]
        [HasPermission("TRA-TRAFICO_CLIENTE_LISTAR")]
        public ActionResult ListarContactos(long solicitudId, RequestDT request)
        {
            Nullable<long> userId = Sesion.GetId();

            // Returns the contacts linked to one request, paged by the grid request.
            Transaction t = _TraficoClienteBl.ListarContactos<ListarContactosSolicitudViewModel>(solicitudId, request);

            ResponseDT response = new ResponseDT
            {
                error = t.Message
            };

            if (t.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = t.RecordsTotal;
            response.data = t.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region ELIMINAR CONTACTO
        [HttpPost]
        [HasPermission("TRA-TRAFICO_CLIENTE_ELIMINAR")]
        public ActionResult EliminarContacto(long id)
        {
            ResponseP response = new ResponseP();

            // Deletes one contact by its id; the outcome goes back as a state flag and the
            // business message.
            Transaction t = _TraficoClienteBl.EliminarContacto(id);

            response.state = t.State == TransactionState.Ok;
            response.message = t.Message;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region CREAR CONTACTO
        public ActionResult CrearContacto(long id)
        {
            TraficoClienteCrearContactoViewModel model = new TraficoClienteCrearContactoViewModel();

            // The GET form only needs to know which request the new contact will belong to.
            model.IdSolicitud = id;

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public ActionResult CrearContacto(TraficoClienteCrearContactoViewModel model)
        {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                Transaction t = _TraficoClienteBl.CrearContacto(model);

                response.state = t.State == TransactionState.Ok;
                response.message = t.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region BUSCAR CONTACTO
        [HttpPost]
        public ActionResult BuscarContacto(string term)
        {
            // Looks up contacts matching the typed term for a search box.
            Transaction t = _TraficoClienteBl.BuscarContacto<TraficoClienteBuscarContactoViewModel>(term);

            List<ListarContactoViewModel> response = new List<ListarContactoViewModel>();
            // Each match becomes a Text/Value pair, NombreCompleto shown and Id as the value; with
            // no matches the JSON is an empty array.
            foreach (var res in t.Result)
            {
                response.Add(new ListarContactoViewModel
                {
                    Text = res.NombreCompleto,
                    Value = res.Id
                });
            }
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region CREAR STATUS
        public ActionResult CrearStatus(long id)
        {

            TraficoClienteCrearStatusViewModel model = new TraficoClienteCrearStatusViewModel();

            // The id goes both into ViewBag and onto the model, so the view can read it from
            // either.
            ViewBag.IdSolicitud = id;

            model.IdSolicitud = id;

            return PartialView(model);
        }

        [HttpPost]
        public ActionResult CrearStatus(TraficoClienteCrearStatusViewModel model)
        {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                Nullable<long> userId = Sesion.GetId();
                // The status entry is recorded under the session user; Value throws if the session
                // has no user id.
                model.UsuarioId = userId.Value;

                Transaction t = _TraficoClienteBl.CrearStatus(model);

                response.state = t.State == TransactionState.Ok;
                response.message = t.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region CREAR RESPONSABLE
        public ActionResult CrearResponsable(long id)
        {
            //Traer personas No Usuarios para mostrarselas
            TraficoClienteCrearResponsableViewModel model = new TraficoClienteCrearResponsableViewModel();
            // Uses a separate business object built with a null session model instead of the
            // shared field.
            TraficoClienteBl bl = new TraficoClienteBl(null);
            Transaction t = bl.ListarOpcionesPersonasNoUsuarios<SelectListItem>();
            // A failed lookup ends the request with HTTP 500, using the business message as the
            // status description.
            if (t.State == TransactionState.Error)
                return new HttpStatusCodeResult(System.Net.HttpStatusCode.InternalServerError, t.Message);
            // The option list for choosing a person is carried on the model's Nombre property.
            model.Nombre = t.Result;
            ViewBag.IdSolicitud = id;
            model.IdSolicitud = id;
            return PartialView(model);
        }

        [HttpPost]
        public ActionResult CrearResponsable(TraficoClienteCrearResponsableViewModel model)
        {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                Nullable<long> userId = Sesion.GetId();

                // Unlike the other create actions, no user id is added to the model here; it goes
                // to the business layer as posted.
                Transaction t = _TraficoClienteBl.CrearResponsable(model);

                response.state = t.State == TransactionState.Ok;
                response.message = t.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region HISTORICO STATUS
        public ActionResult ListarHistoricoStatus(long solicitudId)
        {
            // Opens the status history for one request; the rows come from the POST overload
            // below.
            TraficoClienteHistoricoStatusViewModel model = new TraficoClienteHistoricoStatusViewModel();

            model.SolicitudId = solicitudId;

            ViewBag.IdSolicitud = solicitudId;

            return PartialView(model);
        }


        [HttpPost]
        public ActionResult ListarHistoricoStatus(long solicitudId, RequestDT request)
        {
            Nullable<long> userId = Sesion.GetId();

            // Returns the status history entries of the request, paged by the grid request; error
            // handling matches the other grid actions.
            Transaction t = _TraficoClienteBl.HistoricoStatus<TraficoClienteHistoricoStatusViewModel>(solicitudId, request);

            ResponseDT response = new ResponseDT
            {
                error = t.Message
            };

            if (t.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = t.RecordsTotal;
            response.data = t.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region CREAR OBSERVACION
        public ActionResult CrearObservacion(long id)
        {
            TraficoClienteCrearObservacionViewModel model = new TraficoClienteCrearObservacionViewModel();

            ViewBag.IdSolicitud = id;

            model.IdSolicitud = id;

            return PartialView(model);
        }

        [HttpPost]
        public ActionResult CrearObservacion(TraficoClienteCrearObservacionViewModel model)
        {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                Nullable<long> userId = Sesion.GetId();
                // The observation is recorded under the session user; Value throws if the session
                // has no user id.
                model.UsuarioId = userId.Value;

                Transaction t = _TraficoClienteBl.CrearObservacion(model);

                response.state = t.State == TransactionState.Ok;
                response.message = t.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region HISTORICO OBSERVACION
        public ActionResult ListarHistoricoObservacion(long solicitudId)
        {
            // Opens the observation history for one request; the grid fills it by posting to the
            // overload below.
            TraficoClienteHistoricoObservacionViewModel model = new TraficoClienteHistoricoObservacionViewModel();

            model.SolicitudId = solicitudId;

            ViewBag.IdSolicitud = solicitudId;

            return PartialView(model);
        }


        [HttpPost]
        public ActionResult ListarHistoricoObservacion(long solicitudId, RequestDT request)
        {
            Nullable<long> userId = Sesion.GetId();

            // Returns the observation history of the request, paged by the grid request, with the
            // same error and success handling as the status history.
            Transaction t = _TraficoClienteBl.HistoricoObservacion<TraficoClienteHistoricoObservacionViewModel>(solicitudId, request);

            ResponseDT response = new ResponseDT
            {
                error = t.Message
            };

            if (t.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);

            response.recordsTotal = t.RecordsTotal;
            response.data = t.Result;

            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

        #region CAMBIAR ESTADO SOLICITUD
        [HttpPost]
        public ActionResult CambiarEstado(CambiarEstadoClienteViewModel model)
        {
            // The state change goes straight to the business layer, with no ModelState check and
            // no session user added to the model.
            Transaction t = _TraficoClienteBl.CambiarEstado(model);

            ResponseP response = new ResponseP
            {
                state = t.State == TransactionState.Ok,
                message = t.Message
            };
            return Json(response, JsonRequestBehavior.AllowGet);
        }
        #endregion

    }
}
