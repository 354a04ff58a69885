/*
 * Defines the corporate indicator page model, with its company dropdown and optional date range,
 * and the small result shapes the controller fills for user hours and for the
 * registered-versus-budgeted bar chart.
 */
using System;
using System.Collections.Generic;
using System.Web;
using BL.HorasHombre;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.HorasHombre.Models
{
    public class IndicadorCorporativoViewModel
    {
        public IndicadorCorporativoViewModel()
        {
            // Starts with an empty list so the view can enumerate ListaEmpresas even before the
            // controller sets it.
            ListaEmpresas = new List<SelectListItem>();
        }
     
        public long ClienteId { get; set; }

        [Display(Name = "Seleccione la empresa (*)")]
        public long EmpresaId { get; set; }
        public IEnumerable<SelectListItem> ListaEmpresas { get; set; }


        /// <summary>
        /// Nullable, so the page model can hold no start or end date.
        /// </summary>
        [Display(Name = "Fecha inicio")]
        [DataType(DataType.Date)]
        [DisplayFormat(DataFormatString = "{0:dd/MM/yyyy}", ApplyFormatInEditMode = true)]
        public DateTime? FechaInicio { get; set; }

        [Display(Name = "Fecha fin ")]
        [DataType(DataType.Date)]
        [DisplayFormat(DataFormatString = "{dd/MM/yyyy}", ApplyFormatInEditMode = true)]
        public DateTime? FechaFin { get; set; }
    }


    public class IndicadorCorporativoHorasViewModel
    {
        public string HorasTrabajadas { get; set; }
        public int HorasPresupuestadas { get; set; }
    }

    public class IndicadorCorporativoHorasTablaViewModel
    {
        public string HorasTrabajadas { get; set; }
        public int HorasPresupuestadas { get; set; }
    }

    public class GraficaBarrasUsuarioViewModel
    {
        /// <summary>
        /// Both counts become the y values of the two bars built in the controller's
        /// Horas_Usuario_tabla.
        /// </summary>
        public int HorasRegistradas { get; set; }
        public int HorasPresupuestadas { get; set; }
        public string label { get; set; }
    }
}
