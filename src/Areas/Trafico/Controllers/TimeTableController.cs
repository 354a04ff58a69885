/*
 * MVC controller behind a calendar page. The GET Listar renders the page seeded with the current
 * date from GeneralBl. The POST Listar merges the session user's timetable entries with employee
 * birthdays into one JSON event list for the fullcalendar widget. Cumpleanos turns the birthday
 * list into an HTML email and sends it to each address that EmpleadoBl.Empleados returns. Any
 * failed business-layer result ends the action early.
 */
using SelraVia.Areas.Trafico.Models;
using SelraVia.Helpers;
using RazorEngine;
using RazorEngine.Templating;
using System;
using System.Collections.Generic;
using System.Web.Mvc;
using PPE.Utils;
using BL.General;
using BL.Trafico;
using System.Linq;
using BL.Gestion;

namespace SelraVia.Areas.Trafico.Controllers
{
    [AuthorizeP]
    [Authorize]
    public class TimeTableController : Controller
    {
        /// <summary>
        /// Built once per controller instance in the constructor and used only by the POST Listar.
        /// </summary>
        private readonly TimeTableBl _TimeTableBl;
        public TimeTableController()
        {
            _TimeTableBl = new TimeTableBl();
        }

        [HasPermission("TRA-TIMETABLE_LISTAR")]
        public ActionResult Listar()
        {
            var eGeneralBl = new GeneralBl();
            var tFechaActual = eGeneralBl.ConsultarFechaActual();
            // The date comes from the business layer rather than the web server clock, and a
            // failed lookup becomes an HTTP 500 carrying its message.
            if (tFechaActual.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, tFechaActual.Message);
            var otimetableViewmodel= new TimeTableViewModel { FechaHoy = tFechaActual.Result };
            return View(otimetableViewmodel);
        }

        /// <summary>
        /// Lista los dias del timetable
        /// </summary>
        /// <param name="request">Parametros del calendario fullcallendar</param>
        /// <returns></returns>
        [HttpPost]
        [HasPermission("TRA-TIMETABLE_LISTAR")]
        public ActionResult Listar(RequestFC request)
        {
            var timeTableViewModel = new ListarTimeTableViewModel();
            // The session user's id limits the timetable query to that user's entries.
            var IdUsuario = Sesion.GetId();
            DateTime oDateTime = DateTime.Now;
            // In December, whatever end the calendar asked for is replaced with December 31 of the
            // current year, built as text in yyyy-12-31 form.
            if (oDateTime.Month == 12)
            {
                request.end = oDateTime.Year + "-12-31";
            }
            var tTimeTable = _TimeTableBl.Listar<ListarTimeTableViewModel>(IdUsuario,request);
            if (tTimeTable.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, tTimeTable.Message);
            var olTimetable = tTimeTable.Result as List<ListarTimeTableViewModel>;
            var olHistorial = tTimeTable.Result as List<ListarTimeTableViewModel>;
            EmpleadoBl eEmpleadoBl1 = new EmpleadoBl();
            // The birthday query gets the same request, including any December end override, and
            // reuses the tTimeTable variable.
            tTimeTable = eEmpleadoBl1.ListarCumpleanios<ListarTimeTableViewModel>(request);
            if (tTimeTable.State == TransactionState.Error)
                return new HttpStatusCodeResult(500, tTimeTable.Message);
            var olCumpleanios = tTimeTable.Result as List<ListarTimeTableViewModel>;
            // Timetable entries come first and birthdays follow, with no deduplication.
            var liarTimeTableViewModel= (olTimetable.Concat(olCumpleanios)).ToList();
            var eResponseFc = new ResponseFC
            {
                events = liarTimeTableViewModel,
            };

            // Only the events list is serialized, as a bare JSON array, not the ResponseFC
            // wrapper.
            return Json(eResponseFc.events, JsonRequestBehavior.AllowGet);
        }

        /// <summary>
        /// Listar empleados con cumpleanios
        /// </summary>
        /// <returns></returns>
        [HasPermission("TRA-TIMETABLE_LISTAR")]
        public ActionResult Cumpleanos()
        {
            var eResponseP = new ResponseP();
            EmpleadoBl eEmpleadoBl = new EmpleadoBl();
            var tEmpleadoCumple = eEmpleadoBl.FelizCumpleanios<ListarTimeTableViewModel>();
            var olEmpleadoCumple = tEmpleadoCumple.Result as List<ListarTimeTableViewModel>;
            var inEmpleadoCumpleCount = tEmpleadoCumple.RecordsTotal;
            var tEmpleadoRrhh= eEmpleadoBl.Empleados<ListarTimeTableViewModel>();
            if (inEmpleadoCumpleCount > 0)
            {
                // The task description joins the birthday titles, so two employees titled A and B
                // give "A, B". The delivery date is today as dd/MM/yyyy.
                var oCrearTareaEmail = new CrearTareaEmail { Titulo = "Cumpleaños", Descripcion = string.Join(", ", olEmpleadoCumple.Select(e => e.title)), FechaEntrega = DateTime.Today.ToString("dd/MM/yyyy") };
                //Se renderiza lo que queremos mostrar en un html y lo queremos mostrar en cuerpo del correo
                var body = Mail.RenderView("~/Areas/Trafico/Views/Tarea/CrearTareaResponsableEmail.cshtml", oCrearTareaEmail, "~/Views/Shared/_LayoutMail.cshtml");
                if (tEmpleadoCumple.State == TransactionState.Error)
                    return new HttpStatusCodeResult(500, tEmpleadoCumple.Message);
                var olJsonResult = Json(olEmpleadoCumple, JsonRequestBehavior.AllowGet);
                olJsonResult.MaxJsonLength = Int32.MaxValue;
                // Every recipient gets the same rendered body. The first failed send returns at
                // once with that error message, so later recipients are skipped.
                foreach (var correo in tEmpleadoRrhh.Result)
                {
                    tEmpleadoCumple = Mail.Enviar("Cumpleaños", body, correo.Correo);
                    eResponseP.message = tEmpleadoCumple.Message;
                    if (tEmpleadoCumple.State == TransactionState.Error)
                        return Json(eResponseP, JsonRequestBehavior.AllowGet);
                }
                // On success, message holds the result of the last send only.
                return Json(eResponseP, JsonRequestBehavior.AllowGet);
            }
            else
            {
                // With no birthdays, the birthday query's own message is returned as a JSON
                // string, and no email is built or sent.
                return Json(tEmpleadoCumple.Message, JsonRequestBehavior.AllowGet);
            }
            
        }
    }
}
