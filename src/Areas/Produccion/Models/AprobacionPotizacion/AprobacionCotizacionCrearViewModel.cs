/*
 * Input to request a quotation approval: just the budget id and required notes up to 255
 * characters.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Produccion.Models
{
    public class AprobacionCotizacionCrearViewModel
    {
        public long PresupuestoId { get; set; }

        [Required]
        [MaxLength(255)]
        [Display(Name = "Observaciones")]
        public string Observaciones { get; set; }
    }
}
