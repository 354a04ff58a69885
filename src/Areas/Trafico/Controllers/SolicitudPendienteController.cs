/*
 * Serves the traffic area's pending-request screens: listing requests, viewing and adding status
 * history, managing contacts, and tagging requests with a brand. Each screen has a GET action that
 * builds a view model and returns a view or partial, and a POST action that calls the shared
 * business-layer object. POST actions turn the returned Transaction into JSON. Grid actions send a
 * ResponseDT with error, recordsTotal and data, and form actions send a ResponseP with a boolean
 * state and a message. Most actions take the acting user's id from Sesion rather than from the
 * request.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using BL.Parametrizacion;
using BL.Trafico;
using PPE.Utils;
using SelraVia.Areas.Trafico.Models;
using SelraVia.Controllers;

namespace SelraVia.Areas.Trafico.Controllers
{
    /// <summary>
    /// Both authorization attributes cover every action, and each action also names its own
    /// permission code through HasPermission, so a caller must pass all three checks.
    /// </summary>
    [AuthorizeP]
    [Authorize]
    public class SolicitudPendienteController : Controller
    {
        /// <summary>
        /// Created once in the constructor and reused by every action of this controller instance.
        /// </summary>
        private SolicitudPendienteBl _SolicitudPendienteBl;

        public SolicitudPendienteController()
        {
            _SolicitudPendienteBl = new SolicitudPendienteBl();
        }
        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_PENDIENTE_LISTAR")]
        public ActionResult Listar()
        {

            var model = new SolicitudPendienteViewModel();

            // The generic argument asks the business layer for brands already shaped as dropdown
            // items, which go straight into ListaMarcas.
            var marcas = _SolicitudPendienteBl.ConsultarMarcas<SelectListItem>();

            model.ListaMarcas = marcas.Result;

             model.UsuarioId = Sesion.GetId();
            // The four name parts are joined with single spaces whether or not a part is empty, so
            // an empty second name gives two adjacent spaces, as in "Ana  Ruiz Gil".
            model.NombreUsuario = $"{Sesion.GetPrimerNombre()} {Sesion.GetSegundoNombre()} {Sesion.GetPrimerApellido()} {Sesion.GetSegundoApellido()}";

            // Calling .Value on the nullable company id throws InvalidOperationException when the
            // session has no company, so this page needs one to render.
            var resultEmpresaLogo = _SolicitudPendienteBl.LinkLogo<LinkLogoEmpresa>(Sesion.GetEmpresaId().Value);
            model.Logo = resultEmpresaLogo.Result.Logo;

            return View(model);
        }

        /// <summary>
        /// Data source for the list grid, filtered by state and brand and limited to the session
        /// user's id; calling .Value requires a logged-in user id.
        /// </summary>
        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_PENDIENTE_LISTAR")]
        [HttpPost]
        public ActionResult Listar(long estadoId, long marcaId, RequestDT request)
        {

            long? usuarioId = Sesion.GetId();
            Transaction consulta = _SolicitudPendienteBl.Listar<ListaSolicitudesPendientesViewModel>(estadoId, marcaId, usuarioId.Value, request);
            // The transaction message is copied into error before the state is checked, so
            // successful responses also carry that message in error.
            var response = new ResponseDT { error = consulta.Message };
            // On error only error is filled, and recordsTotal and data keep their defaults.
            if (consulta.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
          response.recordsTotal = consulta.RecordsTotal;
            response.data = consulta.Result;
             return Json(response, JsonRequestBehavior.AllowGet);
        }
        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_PENDIENTE_VER_STATUS")]
        public ActionResult HistoricoStatus(long solicitudId)
        {
            // The request id is set both on the model and in ViewBag, so the partial can read it
            // from either.
            var model = new HistoricoStatusViewModel();
            model.SolicitudId = solicitudId;
            ViewBag.IdSolicitud = solicitudId;
            return PartialView(model);
        }

        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_PENDIENTE_VER_STATUS")]
        [HttpPost]
        public ActionResult HistoricoStatus(long solicitudId, RequestDT request)
        {

            long? usuarioId = Sesion.GetId();
            // Paging and sorting come from the grid's RequestDT, and the query is keyed only by
            // the request id.
            Transaction consulta = _SolicitudPendienteBl.HistoricoStatus<HistoricoStatusViewModel>(solicitudId, request);
            var response = new ResponseDT { error = consulta.Message };
            if (consulta.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = consulta.RecordsTotal;
            response.data = consulta.Result;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_PENDIENTE_CREAR_STATUS")]
        public ActionResult CrearStatus(long id)
        {
            var model = new CrearStatusViewModel();
            ViewBag.IdSolicitud = id;
            model.IdSolicitud = id;

            return PartialView(model);
        }

        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_PENDIENTE_CREAR_STATUS")]
        [HttpPost]
        public ActionResult CrearStatus(CrearStatusViewModel model)
        {
            ResponseP response = new ResponseP();

            // When validation fails, only the message is set, and state stays at whatever
            // ResponseP starts with.
            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                long? usuarioId = Sesion.GetId();
                // Any UsuarioId posted by the client is overwritten with the session user's id
                // before the status is saved.
                model.UsuarioId = usuarioId.Value;
                var transaccion = _SolicitudPendienteBl.Crear(model);
                response.state = transaccion.State == TransactionState.Ok;
                response.message = transaccion.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_PENDIENTE_CREAR_CONTACTOS")]
        public ActionResult CrearContacto(long id)
        {
            var model = new CrearContactoViewModel();
            model.IdSolicitud = id;


            return PartialView(model);
        }

        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_PENDIENTE_CREAR_CONTACTOS")]
        [HttpPost]
        public ActionResult CrearContacto(CrearContactoViewModel model)
        {
            ResponseP response = new ResponseP();

            if (!ModelState.IsValid)
                response.message = "Debes diligenciar el formulario correctamente.";
            else
            {
                long? usuarioId = Sesion.GetId();
                // As in CrearStatus, the session user id replaces whatever the form sent.
                model.UsuarioId = usuarioId.Value;
                var transaccion = _SolicitudPendienteBl.CrearContacto(model);
                response.state = transaccion.State == TransactionState.Ok;
                response.message = transaccion.Message;
            }

            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_PENDIENTE_LISTAS_CONTACTOS")]
        public ActionResult ListarContactos(long solicitudId)
        {
            var model = new ListarContactosSolicitudViewModel();
            model.SolicitudId = solicitudId;

            return PartialView(model);
        }

        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_PENDIENTE_LISTAS_CONTACTOS")]
        [HttpPost]
        public ActionResult ListarContactos(long solicitudId, RequestDT request)
        {

            long? usuarioId = Sesion.GetId();
            // Contacts of one request are paged through the same ResponseDT shape as the other
            // grids.
            Transaction consulta = _SolicitudPendienteBl.ListarContactos<ListarContactosSolicitudViewModel>(solicitudId, request);
            var response = new ResponseDT { error = consulta.Message };
            if (consulta.State == TransactionState.Error)
                return Json(response, JsonRequestBehavior.AllowGet);
            response.recordsTotal = consulta.RecordsTotal;
            response.data = consulta.Result;
             
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_PENDIENTE_EDITAR_CONTACTOS")]
        public ActionResult EditarContacto(long contactoId)
        {
            var model = new EditarContactoSolicitudViewModel();
            // The model built on the previous line is discarded and replaced by the contact loaded
            // by contactoId, and that contact pre-fills the edit form.
            var contacto = _SolicitudPendienteBl.EditarContacto<EditarContactoSolicitudViewModel>(contactoId);
            model = contacto.Result;
            return PartialView(model);
        }

        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_PENDIENTE_EDITAR_CONTACTOS")]
        [HttpPost]
        public ActionResult EditarContacto(EditarContactoSolicitudViewModel model)
        {
            ResponseP response = new ResponseP();
            // The posted model goes to the business layer without a ModelState check here, and the
            // response reflects only the returned Transaction.
            Transaction contactoUpdate = _SolicitudPendienteBl.EditarContacto(model);
            response.state = contactoUpdate.State == TransactionState.Ok;
            response.message = contactoUpdate.Message;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_PENDIENTE_ELIMINAR_CONTACTOS")]
        [HttpPost]
        public ActionResult EliminarContacto(long id)
        {
            var response = new ResponseP();
            // Deletes by contact id, and the outcome is reported as state plus message.
            Transaction contactosEquipos = _SolicitudPendienteBl.EliminarContacto(id);
            response.state = contactosEquipos.State == TransactionState.Ok;
            response.message = contactosEquipos.Message;
            return Json(response, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("TRA-TRAFICO_ADMINISTRATIVO_SOLICITUD_PENDIENTE_MARCAR")]
        [HttpPost]
        public ActionResult MarcarSolicitud(long marcaId, List<long> listaSolicitudId)
        {
            var response = new ResponseP();
            // A single call applies one brand to every request id in the list, and the returned
            // transaction's state and message are passed back to the client as-is.
            Transaction solicituPendiente = _SolicitudPendienteBl.EditarMarca(marcaId, listaSolicitudId);
            response.state = solicituPendiente.State == TransactionState.Ok;
            response.message = solicituPendiente.Message;
            return Json(response, JsonRequestBehavior.AllowGet);
        }
    }
}
