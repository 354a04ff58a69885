/*
 * Create form for a TipoSalarioMinimo with a required year and a decimal value; no range is set
 * here, so 0 passes.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class CrearTipoSalarioMinimoViewModel
    {
        [Required]
        [Display(Name = "Año (*)")]
        public int Ano { get; set; }
        [Required]
        [Display(Name = "Valor (*)")]
        public decimal Valor { get; set; }
    }
}
