/*
 * Edit form for a TipoSalarioMinimo: the row Id, a year, a decimal value and Estado; no range is
 * set, so a value of 0 passes.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class EditarTipoSalarioMinimoViewModel
    {
        public long Id { get; set; }
        [Required]
        [Display(Name = "Año (*)")]
        public int Ano { get; set; }
        [Required]
        [Display(Name = "Valor (*)")]
        public decimal Valor { get; set; }
        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }
}
