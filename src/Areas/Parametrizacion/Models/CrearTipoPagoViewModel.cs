/*
 * Create form for a TipoPago; the required name must be 5 to 100 characters, so 4 characters fail.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class CrearTipoPagoViewModel
    {
        [Required]
        [Display(Name = "Nombre (*)")]
        [StringLength(100, MinimumLength = 5)]
        public string Nombre { get; set; }
    }
}
