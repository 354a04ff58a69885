/*
 * View models for a single activity record, its calendar entry and the yearly listing filter.
 * Every activity field, dates and times included, is held as a string, so any parsing happens
 * outside these classes.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;
using SelraVia.Helpers;

namespace SelraVia.Areas.HorasHombre.Models
{
    public class ActividadViewModel
    {
        public long Id { get; set; }

        [Display(Name = "Tipo Registro")]
        public string CategoriaActividad { get; set; }

        [Display(Name = "Empresa")]
        public string Empresa { get; set; }

        [Display(Name = "Cliente")]
        public string Cliente { get; set; }

        [Display(Name = "OT")]
        public string OrdenTrabajo { get; set; }

        [Display(Name = "Presupuesto")]
        public string Presupuesto { get; set; }

        [Display(Name = "Fecha")]
        public string Fecha { get; set; }

        [Display(Name = "Hora Inicio")]
        public string HoraInicial { get; set; }

        [Display(Name = "Hora Fin")]
        public string HoraFinal { get; set; }

        [Display(Name = "Actividad")]
        public string TipoActividad { get; set; }
        [Display(Name = "Observaciones")]
        public string Observaciones { get; set; }
        public bool Editable { get; set; }
    }

    /// <summary>
    /// With default JSON serialization, the keys come out as these exact lowercase names: id,
    /// title, start and end.
    /// </summary>
    public class ActividadCalendarioViewModel
    {
        public long id { get; set; }
        public string title { get; set; }
        public string start { get; set; }
        public string  end { get; set; }
    }

    public class ListarActividadViewModel
    {
        /// <summary>
        /// Anios starts as an empty list so a view can enumerate the year options even when no
        /// years have been added.
        /// </summary>
        public ListarActividadViewModel()
        {
            Anios = new List<SelectListItem>();
        }
        public int FiltroAnio { get; set; }
        public List<SelectListItem> Anios { get; set; }
        public string FechaHoy { get; set; }
    }
}
