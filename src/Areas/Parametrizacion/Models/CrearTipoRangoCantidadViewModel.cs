/*
 * Create form for a TipoRangoCantidad; the required name accepts only 5 to 100 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class CrearTipoRangoCantidadViewModel
    {
        [Required]
        [Display(Name = "Nombre (*)")]
        [StringLength(100, MinimumLength = 5)]
        public string Nombre { get; set; }
    }
}
