/*
 * Form for a SalarioIntegral entry: a nullable Id, a required Periodo string checked by the Fecha
 * attribute with the pattern dd/MM/yyyy, an optional Anio, a double Valor and an Estado flag.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;
using SelraVia.Helpers;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class RegistroSalarioIntegralViewModel
    {
        /// <summary>
        /// Nullable, so the form can carry no Id at all.
        /// </summary>
        public long? Id { get; set; }

        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha inicial")]
        public string Periodo { get; set; }
        /// <summary>
        /// Not required, so null passes; only a length above 5 characters fails.
        /// </summary>
        [StringLength(5)]
        [Display(Name = "Periodo que cubre (Año)")]
        public string Anio { get; set; }
        [Required]
        [Display(Name = "Valor")]
        public double Valor { get; set; }

        [Required]
        [Display(Name = "Estado")]
        public bool Estado { get; set; }
    }
}
