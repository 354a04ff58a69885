/*
 * Input for a loan simulation form: amount, term in months, interest rate and start date, plus an
 * optional bank id.
 */
using System;

using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class SimularCreditoViewModel
    {
        /// <summary>
        /// Nullable doubles let Required reject an empty field instead of binding 0. The upper
        /// bound exceeds Int32, so Range uses its double overload.
        /// </summary>
        [Required]
        [Range(0, 999999999999)]
        [Display(Name = "Valor del préstamo (*)")]
        public Double? Valor { get; set; }
        /// <summary>
        /// A term under 12 months, for example 6, fails the range check.
        /// </summary>
        [Required]
        [Range(12, 99999)]
        [Display(Name = "Duración del crédito (Meses) (*)")]
        public Double? Duracion { get; set; }
        [Required]
        [Range(0,999)]
        [Display(Name = "Tasa de interés (*)")]
        public Double? Tasa { get; set; }
        [Required]
        [Display(Name = "Fecha inicio crédito (*)")]
        public String Fecha { get; set; }
        public Int64? bancoId { get; set; }
    }
}
