/*
 * A member's answer to an invoice approval: the group-member row replying, required notes up to
 * 255 characters, and the chosen status id.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Produccion.Models
{
    public class AprobacionFacturaProveedorResponderViewModel
    {
        public long AprobacionPresupuestoGrupoUsuarioId { get; set; }

        [Required]
        [MaxLength(255)]
        [Display(Name = "Observaciones")]
        public string Observaciones { get; set; }

        public int AprobacionStatusId { get; set; }
    }
}
