/*
 * Holds the salary-monetization models: a listing row with dates and status as text, and a
 * registration form with an Id plus start and end dates, value, resolution number and status, all
 * marked required.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class MonetizacionSalarialViewModel
    {
        public long Id { get; set; }
        public string FechaInicial { get; set; }
        public string FechaFinal { get; set; }
        public double Valor { get; set; }
        public long Resolucion { get; set; }
        public string Estado { get; set; }
    }

    public class RegistroMonetizacionSalarialViewModel
    {
        public RegistroMonetizacionSalarialViewModel()
        {
            FechaInicial = null;
            FechaFinal = null;
        }

        public long Id { get; set; }

        /// <summary>
        /// Dates are plain strings, so these attributes check neither their format nor that
        /// FechaFinal falls after FechaInicial.
        /// </summary>
        [Required]
        [Display(Name = "Fecha inicial de vigencia")]        
        public string FechaInicial { get; set; }

        [Required]
        [Display(Name = "Fecha final de vigencia")]        
        public string FechaFinal { get; set; }

        [Required]
        [Display(Name = "Valor")]        
        public double Valor { get; set; }

        [Required]
        [Display(Name = "Resolución")]        
        public long Resolucion { get; set; }

        [Required]
        [Display(Name = "Estado")]        
        public bool Estado { get; set; }
    }
}
