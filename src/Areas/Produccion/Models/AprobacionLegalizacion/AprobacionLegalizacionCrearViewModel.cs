/*
 * Input to open an approval for a legalization: budget and legalization ids plus required notes of
 * up to 255 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Produccion.Models
{
    public class AprobacionLegalizacionCrearViewModel
    {
        public long PresupuestoId { get; set; }

        public long LegalizacionId { get; set; }

        [Required]
        [MaxLength(255)]
        [Display(Name = "Observaciones")]
        public string Observaciones { get; set; }
    }
}
