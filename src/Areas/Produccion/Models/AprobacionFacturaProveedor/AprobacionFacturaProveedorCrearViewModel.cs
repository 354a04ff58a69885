/*
 * Input to open an approval for a supplier invoice: budget and invoice ids plus required notes of
 * up to 255 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Produccion.Models
{
    public class AprobacionFacturaProveedorCrearViewModel
    {
        public long PresupuestoId { get; set; }

        public long FacturaProveedorId { get; set; }

        [Required]
        [MaxLength(255)]
        [Display(Name = "Observaciones")]
        public string Observaciones { get; set; }
    }
}
