/*
 * View models for an employee's events, each of a selected type with observations and a date
 * range. They cover a filter with a type list and date bounds, a display row that also carries
 * times and state as text, and create and edit forms. The forms validate both dates with the Fecha
 * attribute and the dd/MM/yyyy pattern.
 */
using SelraVia.Helpers;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// Filter input: the employee, an event type and an optional date range, all kept as strings or
    /// ids, plus the type choices.
    /// </summary>
    public class ListarEmpleadoNovedadViewModel
    {
        public long EmpleadoId { get; set; }
        public long NovedadId { get; set; }
        public string FechaInicial { get; set; }
        public string FechaFinal { get; set; }
        public List<SelectListItem> ListaTiposNovedad { get; set; }
    }
    public class EmpleadoNovedadViewModel
    {
        public long EmpleadoId { get; set; }
        public long Id { get; set; }
        public string Novedad { get; set; }
        public string Observaciones { get; set; }
        public string FechaInicial { get; set; }
        public string FechaFinal { get; set; }
        /// <summary>
        /// Times appear only on this display row. Neither form collects them.
        /// </summary>
        public string HoraInicial { get; set; }
        public string HoraFinal { get; set; }
        public string Estado { get; set; }
    }
    public class CrearEmpleadoNovedadViewModel
    {
        [Required]
        public long EmpleadoId { get; set; }

        [Required]
        [Display(Name = "Tipo (*)")]
        public long NovedadId { get; set; }
        public List<SelectListItem> ListaTiposNovedad { get; set; }

        [Required]
        [Display(Name = "Observaciones (*)")]
        public string Observaciones { get; set; }

        /// <summary>
        /// Dates are bound as strings and checked by the Fecha attribute against the dd/MM/yyyy
        /// pattern, with the day first. Each field is checked on its own; no attribute here
        /// compares the initial date with the final one.
        /// </summary>
        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha Inicial (*)")]
        public string FechaInicial { get; set; }

        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha Final (*)")]
        public string FechaFinal { get; set; }
    }
    /// <summary>
    /// Adds the event id and state to the create form's fields, with the same required and date
    /// rules.
    /// </summary>
    public class EditarEmpleadoNovedadViewModel
    {
        [Required]
        public long EmpleadoId { get; set; }
        public long Id { get; set; }
        public bool Estado { get; set; }

        [Required]
        [Display(Name = "Tipo (*)")]
        public long NovedadId { get; set; }
        public List<SelectListItem> ListaTiposNovedad { get; set; }

        [Required]
        [Display(Name = "Observaciones (*)")]
        public string Observaciones { get; set; }

        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha Inicial (*)")]
        public string FechaInicial { get; set; }

        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha Final (*)")]
        public string FechaFinal { get; set; }
    }
}
