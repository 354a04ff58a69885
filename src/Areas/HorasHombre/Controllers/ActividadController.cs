/*
 * MVC controller for the Horas Hombre activity screens of the signed-in user: a calendar list,
 * date checks, creating, editing and deleting activities, the lookups that feed the form's
 * dependent selects, and closing a day. Most actions take the user id from Sesion, call
 * ActividadBl (or GeneralBl / UsuarioBl), and turn the returned State, Message and Result into a
 * view, an HTTP 500, or a JSON ResponseP / ResponseDT envelope. Create, edit and delete then
 * recompute ActividadBl.ValidarHorasHombre and store the result back into the session, so that
 * flag follows every change to the user's activities. The shared quarter-hour list feeds both the
 * Crear and Editar forms; each copies it before trimming.
 */
using BL.General;
using BL.Gestion;
using BL.HorasHombre;
using PPE.Utils;
using SelraVia.Areas.HorasHombre.Models;
using SelraVia.Areas.Trafico;
using SelraVia.Models;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.HorasHombre.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class ActividadController : Controller
    {
        /// <summary>
        /// Created in the constructor and reused by every action of this controller instance; the
        /// static ValidarHorasHombre calls go through the type rather than this field.
        /// </summary>
        ActividadBl _actividadBl;

        /// <summary>
        /// 97 entries: the 96 quarter-hour slots from 00:00 to 23:45, plus a closing 23:59. Value
        /// is the 24-hour time sent back on submit, and Text is the 12-hour label, with 12:xx
        /// tagged MD and 13:00 shown as 01:00 PM. The field is readonly, but the list itself can be
        /// changed, so callers must copy it before removing items.
        /// </summary>
        readonly List<SelectListItem> ListaRangoHorasDelDia = new List<SelectListItem>()
                {new SelectListItem{Value="00:00", Text="00:00 AM"},new SelectListItem{Value="00:15", Text="00:15 AM" },new SelectListItem{Value="00:30", Text="00:30 AM" },new SelectListItem{Value="00:45", Text="00:45 AM" },
                new SelectListItem{Value="01:00", Text="01:00 AM"},new SelectListItem{Value="01:15", Text="01:15 AM" },new SelectListItem{Value="01:30", Text="01:30 AM" },new SelectListItem{Value="01:45", Text="01:45 AM" },
                new SelectListItem{Value="02:00", Text="02:00 AM" },new SelectListItem{Value="02:15", Text="02:15 AM" },new SelectListItem{Value="02:30", Text="02:30 AM" },new SelectListItem{Value="02:45", Text="02:45 AM" },
                new SelectListItem{Value="03:00", Text="03:00 AM" },new SelectListItem{Value="03:15", Text="03:15 AM" },new SelectListItem{Value="03:30", Text="03:30 AM" },new SelectListItem{Value="03:45", Text="03:45 AM" },
                new SelectListItem{Value="04:00", Text="04:00 AM" },new SelectListItem{Value="04:15", Text="04:15 AM" },new SelectListItem{Value="04:30", Text="04:30 AM" },new SelectListItem{Value="04:45", Text="04:45 AM" },
                new SelectListItem{Value="05:00", Text="05:00 AM" },new SelectListItem{Value="05:15", Text="05:15 AM" },new SelectListItem{Value="05:30", Text="05:30 AM" },new SelectListItem{Value="05:45", Text="05:45 AM" },
                new SelectListItem{Value="06:00", Text="06:00 AM" },new SelectListItem{Value="06:15", Text="06:15 AM" },new SelectListItem{Value="06:30", Text="06:30 AM" },new SelectListItem{Value="06:45", Text="06:45 AM" },
                new SelectListItem{Value="07:00", Text="07:00 AM" },new SelectListItem{Value="07:15", Text="07:15 AM" },new SelectListItem{Value="07:30", Text="07:30 AM" },new SelectListItem{Value="07:45", Text="07:45 AM" },
                new SelectListItem{Value="08:00", Text="08:00 AM" },new SelectListItem{Value="08:15", Text="08:15 AM" },new SelectListItem{Value="08:30", Text="08:30 AM" },new SelectListItem{Value="08:45", Text="08:45 AM" },
                new SelectListItem{Value="09:00", Text="09:00 AM" },new SelectListItem{Value="09:15", Text="09:15 AM" },new SelectListItem{Value="09:30", Text="09:30 AM" },new SelectListItem{Value="09:45", Text="09:45 AM" },
                new SelectListItem{Value="10:00", Text="10:00 AM" },new SelectListItem{Value="10:15", Text="10:15 AM" },new SelectListItem{Value="10:30", Text="10:30 AM" },new SelectListItem{Value="10:45", Text="10:45 AM" },
                new SelectListItem{Value="11:00", Text="11:00 AM" },new SelectListItem{Value="11:15", Text="11:15 AM" },new SelectListItem{Value="11:30", Text="11:30 AM" },new SelectListItem{Value="11:45", Text="11:45 AM" },
                new SelectListItem{Value="12:00", Text="12:00 MD" },new SelectListItem{Value="12:15", Text="12:15 MD" },new SelectListItem{Value="12:30", Text="12:30 MD" },new SelectListItem{Value="12:45", Text="12:45 MD" },
                new SelectListItem{Value="13:00", Text="01:00 PM" },new SelectListItem{Value="13:15", Text="01:15 PM" },new SelectListItem{Value="13:30", Text="01:30 PM" },new SelectListItem{Value="13:45", Text="01:45 PM" },
                new SelectListItem{Value="14:00", Text="02:00 PM" },new SelectListItem{Value="14:15", Text="02:15 PM" },new SelectListItem{Value="14:30", Text="02:30 PM" },new SelectListItem{Value="14:45", Text="02:45 PM" },
                new SelectListItem{Value="15:00", Text="03:00 PM" },new SelectListItem{Value="15:15", Text="03:15 PM" },new SelectListItem{Value="15:30", Text="03:30 PM" },new SelectListItem{Value="15:45", Text="03:45 PM" },
                new SelectListItem{Value="16:00", Text="04:00 PM" },new SelectListItem{Value="16:15", Text="04:15 PM" },new SelectListItem{Value="16:30", Text="04:30 PM" },new SelectListItem{Value="16:45", Text="04:45 PM" },
                new SelectListItem{Value="17:00", Text="05:00 PM" },new SelectListItem{Value="17:15", Text="05:15 PM" },new SelectListItem{Value="17:30", Text="05:30 PM" },new SelectListItem{Value="17:45", Text="05:45 PM" },
                new SelectListItem{Value="18:00", Text="06:00 PM" },new SelectListItem{Value="18:15", Text="06:15 PM" },new SelectListItem{Value="18:30", Text="06:30 PM" },new SelectListItem{Value="18:45", Text="06:45 PM" },
                new SelectListItem{Value="19:00", Text="07:00 PM" },new SelectListItem{Value="19:15", Text="07:15 PM" },new SelectListItem{Value="19:30", Text="07:30 PM" },new SelectListItem{Value="19:45", Text="07:45 PM" },
                new SelectListItem{Value="20:00", Text="08:00 PM" },new SelectListItem{Value="20:15", Text="08:15 PM" },new SelectListItem{Value="20:30", Text="08:30 PM" },new SelectListItem{Value="20:45", Text="08:45 PM" },
                new SelectListItem{Value="21:00", Text="09:00 PM" },new SelectListItem{Value="21:15", Text="09:15 PM" },new SelectListItem{Value="21:30", Text="09:30 PM" },new SelectListItem{Value="21:45", Text="09:45 PM" },
                new SelectListItem{Value="22:00", Text="10:00 PM" },new SelectListItem{Value="22:15", Text="10:15 PM" },new SelectListItem{Value="22:30", Text="10:30 PM" },new SelectListItem{Value="22:45", Text="10:45 PM" },
                new SelectListItem{Value="23:00", Text="11:00 PM" },new SelectListItem{Value="23:15", Text="11:15 PM" },new SelectListItem{Value="23:30", Text="11:30 PM" },new SelectListItem{Value="23:45", Text="11:45 PM" },
                new SelectListItem{Value="23:59", Text="11:59 PM" }};

        public ActividadController()
        {
            _actividadBl = new ActividadBl();
        }

        /// <summary>
        /// GET page for the calendar; it only builds the shell, and the events come later from the
        /// POST Listar.
        /// </summary>
        [HasPermission("HOH-ACTIVIDAD_LISTAR")]
        public ActionResult Listar()
        {
            GeneralBl generaBl = new GeneralBl();
            // The current date comes from GeneralBl rather than the web server clock, and it
            // becomes FechaHoy in the view model.
            var response = generaBl.ConsultarFechaActual();

            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);

            ListarActividadViewModel model = new ListarActividadViewModel()
            {
                FechaHoy = response.Result
            };

            // Years in which this user has records, used for the year select; an Error state at
            // either step returns a 500 carrying the BL message.
            response = _actividadBl.ConsultarAnioRegistros<SelectListItem>(Sesion.GetId().Value);

            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);

            model.Anios = response.Result;
            // The page always renders with this flag false, whatever value the session holds.
            ViewBag.ValidarHorasHombre = false;

            return View(model);
        }

        [HttpPost]
        [HasPermission("HOH-ACTIVIDAD_LISTAR")]
        public ActionResult Listar(RequestFC request)
        {
            // Calendar feed: the RequestFC filter and the user id go to the BL, and the rows come
            // back as ActividadCalendarioViewModel serialised straight to JSON, not wrapped in
            // ResponseP.
            var response = _actividadBl.Listar<ActividadCalendarioViewModel>(request, Sesion.GetId().Value);

            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);

            return Json(response.Result, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("HOH-ACTIVIDAD_LISTAR")]
        public ActionResult ValidarFecha(ValidarFechaViewModel model)
        {
            // Unlike Listar, a BL error here is not turned into a 500; it comes back with HTTP 200
            // and state false, so the client must check state before using data.
            var response = _actividadBl.ValidarFecha(model.Fecha, Sesion.GetId().Value);

            ResponseP responseP = new ResponseP
            {
                data = response.Result,
                message = response.Message,
                state = response.State == TransactionState.Ok
            };

            return Json(responseP, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("HOH-ACTIVIDAD_CREAR")]
        public ActionResult Crear()
        {
            // GET for the create form, which only fills the select lists; it does not check the
            // lookup responses' State, so each list is whatever Result holds.
            CrearActividadViewModel model = new CrearActividadViewModel();

            UsuarioBl usuarioBl = new UsuarioBl();
            var response = usuarioBl.ListarOpcionesEmpresasPermitidas<SelectListItem>(Sesion.GetId().Value);

            model.ListaEmpresas = response.Result;

            // Starts with a fixed register type of 1; Editar loads types for the activity's own
            // TipoRegistroId, and ListarTiposActividades reloads them when the client changes
            // type.
            response = _actividadBl.ListarTiposActividades<SelectListItem>(1, Sesion.GetId().Value);
            model.ListaTiposActividades = response.Result;

            response = _actividadBl.ListaAnioOt<SelectListItem>();
            model.ListaAniosOt = response.Result;

            model.ListaEstadosOt = TraficoCustom.ListaOrdenTrabajoEstados;

            #region Rango Horas HH
            // Start options drop the final 23:59, and end options drop the first 00:00. Start
            // therefore runs 00:00–23:45 and end runs 00:15–23:59, 96 options each, so no start
            // can be the last slot and no end the first. Copying first keeps the shared 97-item
            // list intact for the next call.
            model.ListaHorasInicio = new List<SelectListItem>(ListaRangoHorasDelDia);
            model.ListaHorasInicio.RemoveAt(model.ListaHorasInicio.Count - 1);

            model.ListaHorasFin = new List<SelectListItem>(ListaRangoHorasDelDia);
            model.ListaHorasFin.RemoveAt(0);
            #endregion

            return PartialView(model);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("HOH-ACTIVIDAD_CREAR")]
        public ActionResult Crear(CrearActividadViewModel model)
        {

            // On invalid input only a message is set and the BL is not called, so state keeps
            // whatever ResponseP starts with.
            ResponseP responseP = new ResponseP();
            if (!ModelState.IsValid)
            {
                responseP.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                var response = _actividadBl.Crear(model, Sesion.GetId().Value);
                responseP.state = response.State == TransactionState.Ok;
                responseP.message = response.Message;

                // Runs after the BL call whether it succeeded or not. It recomputes the flag from
                // the user id, the session permissions and the session date, then writes it to the
                // session so later requests see the new total.
                bool validarHorasHombre = ActividadBl.ValidarHorasHombre(Sesion.GetId().Value, Sesion.GetPermisos(), Convert.ToDateTime(Sesion.GetFecha()));
                Sesion.SetHorasHombre(validarHorasHombre);
            }

            return Json(responseP, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("HOH-ACTIVIDAD_CREAR")]
        public ActionResult ListarTiposActividades(ListarTiposActividades model)
        {
            // Backs the register-type select: the client sends TipoRegistro and gets that type's
            // activity options for this user inside a ResponseP.
            var response = _actividadBl.ListarTiposActividades<SelectListItem>(model.TipoRegistro, Sesion.GetId().Value);

            ResponseP responseP = new ResponseP
            {
                state = response.State == TransactionState.Ok,
                data = response.Result,
                message = response.Message
            };

            return Json(responseP, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Not marked HttpPost, so it answers GET as well; the filter model goes to the BL as
        /// received, without the session user id.
        /// </summary>
        [HasPermission("HOH-ACTIVIDAD_CREAR")]
        public ActionResult ListarClientesPorEmpresa(ListarClientesPorEmpresas model)
        {
            var response = _actividadBl.ListarClientesPorEmpresa<AutoCompletarViewModel>(model);

            ResponseP responseP = new ResponseP()
            {
                message = response.Message,
                state = response.State == TransactionState.Ok,
                data = response.Result
            };

            return Json(responseP, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("HOH-ACTIVIDAD_CREAR")]
        public ActionResult ListarOtsPorCliente(RequestDT request,long empresaId, long clienteId, int? anio, int? estado)
        {
            // Missing year or state filters are sent to the BL as 0 rather than null, so the BL
            // receives a value on every call.
            if(!anio.HasValue)
            {
                anio =0;
            }

            if (!estado.HasValue)
            {
                estado = 0;
            }

            var response = _actividadBl.ListarOtsPorCliente<OTPorClienteViewModel>(request, Sesion.GetId().Value, empresaId, clienteId, anio.Value, estado.Value);
            
            // error is filled with the BL message on every path, not only on failure. On an Error
            // state the envelope goes back with no rows or totals, still as HTTP 200.
            ResponseDT responseDT = new ResponseDT { error = response.Message };

            if (response.State == TransactionState.Error)
                return Json(responseDT, JsonRequestBehavior.AllowGet);

            // Only recordsTotal and data are set from the BL response.
            responseDT.recordsTotal = response.RecordsTotal;

            responseDT.data = response.Result;
            return Json(responseDT, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Reachable with either the create or the edit permission, because both forms load budgets
        /// for the chosen work order.
        /// </summary>
        [HttpPost]
        [HasPermission(new[] { "HOH-ACTIVIDAD_CREAR", "HOH-ACTIVIDAD_EDITAR" })]
        public ActionResult ListarPresupuestoPorOt(ListarPresupuestoPorOtViewModel model)
        {
            var response = _actividadBl.ListarPresupuestoPorOt<SelectListItem>(model);

            ResponseP responseP = new ResponseP
            {
                data = response.Result,
                state = response.State == TransactionState.Ok,
                message = response.Message
            };

            return Json(responseP, JsonRequestBehavior.AllowGet);
        }

        [HasPermission("HOH-ACTIVIDAD_CONSULTAR")]
        public ActionResult Consultar(long id)
        {
            // Loads the detail view with the second argument false; Editar calls the same method
            // with true.
            var response = _actividadBl.Consultar<ActividadViewModel>(id, false);

            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);

            ActividadViewModel model = response.Result as ActividadViewModel;
            // Editable is derived by running the activity's own date through the same ValidarFecha
            // check the calendar uses, so the detail view's edit option follows that rule.
            response = _actividadBl.ValidarFecha(model.Fecha, Sesion.GetId().Value);

            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);

            model.Editable = response.Result;
            return PartialView(model);
        }

        [HasPermission("HOH-ACTIVIDAD_EDITAR")]
        public ActionResult Editar(long id)
        {
            // Same form setup as the create GET, but the model starts from the stored activity
            // (second argument true) and the activity types follow its TipoRegistroId.
            var response = _actividadBl.Consultar<EditarActividadViewModel>(id, true);

            if (response.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, response.Message);

            EditarActividadViewModel modelRetorno = response.Result as EditarActividadViewModel;

            UsuarioBl usuarioBl = new UsuarioBl();
            response = usuarioBl.ListarOpcionesEmpresasPermitidas<SelectListItem>(Sesion.GetId().Value);
            modelRetorno.ListaEmpresas = response.Result;

            response = _actividadBl.ListarTiposActividades<SelectListItem>(modelRetorno.TipoRegistroId, Sesion.GetId().Value);
            modelRetorno.ListaTiposActividades = response.Result;

            response = _actividadBl.ListaAnioOt<SelectListItem>();
            modelRetorno.ListaAniosOt = response.Result;

            modelRetorno.ListaEstadosOt = TraficoCustom.ListaOrdenTrabajoEstados;

            #region Rango Horas HH
            // Same trimming as in Crear: start options end at 23:45 and end options begin at
            // 00:15.
            modelRetorno.ListaHorasInicio = new List<SelectListItem>(ListaRangoHorasDelDia);
            modelRetorno.ListaHorasInicio.RemoveAt(modelRetorno.ListaHorasInicio.Count - 1);

            modelRetorno.ListaHorasFin = new List<SelectListItem>(ListaRangoHorasDelDia);
            modelRetorno.ListaHorasFin.RemoveAt(0);
            #endregion

            return PartialView(modelRetorno);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("HOH-ACTIVIDAD_EDITAR")]
        public ActionResult Editar(EditarActividadViewModel model)
        {
            ResponseP responseP = new ResponseP();

            // Mirrors the create POST: invalid input skips the BL and returns only the message.
            if (!ModelState.IsValid)
            {
                responseP.message = "Debes diligenciar el formulario correctamente.";
            }
            else
            {
                var response = _actividadBl.Editar(model, Sesion.GetId().Value);
                responseP.state = response.State == TransactionState.Ok;
                responseP.message = response.Message;

                // Refreshes the session flag after the edit attempt, whether the BL reported Ok or
                // Error.
                bool validarHorasHombre = ActividadBl.ValidarHorasHombre(Sesion.GetId().Value, Sesion.GetPermisos(), Convert.ToDateTime(Sesion.GetFecha()));
                Sesion.SetHorasHombre(validarHorasHombre);
            }

            return Json(responseP, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        [HasPermission("HOH-ACTIVIDAD_ELIMINAR")]
        public ActionResult Eliminar(long id)
        {
            // Deletion needs the anti-forgery token and the user id, but it skips the ModelState
            // check and returns no data.
            var response = _actividadBl.Eliminar(id, Sesion.GetId().Value);
            ResponseP responseP = new ResponseP
            {
                state = response.State == TransactionState.Ok,
                message = response.Message
            };

            // Runs after every delete attempt, so removing hours can change the flag the session
            // holds.
            bool validarHorasHombre = ActividadBl.ValidarHorasHombre(Sesion.GetId().Value, Sesion.GetPermisos(), Convert.ToDateTime(Sesion.GetFecha()));
            Sesion.SetHorasHombre(validarHorasHombre);

            return Json(responseP, JsonRequestBehavior.AllowGet);
        }

        [HttpPost]
        [HasPermission("HOH-ACTIVIDAD_CERRAR_DIA")]
        public ActionResult CerrarRegistro(string fecha, long id)
        {
            // The route id is wrapped in a nullable and read straight back, so the BL receives it
            // unchanged as the company id. The fecha string goes through unparsed, and no session
            // user id is passed, unlike the other write actions.
            long? empresasId = id;
            var response = _actividadBl.CerrarRegistro(fecha, empresasId.Value);

            ResponseP responseP = new ResponseP
            {
                message = response.Message,
                state = response.State == TransactionState.Ok,
                data = response.Result
            };

            return Json(responseP, JsonRequestBehavior.AllowGet);
        }
    }
}
