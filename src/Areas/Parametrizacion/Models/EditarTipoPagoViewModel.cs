/*
 * Edit form for a TipoPago: the row Id, a required name of 5 to 100 characters, and the Estado
 * flag.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class EditarTipoPagoViewModel
    {
        public long Id { get; set; }
        [Required]
        [Display(Name = "Nombre (*)")]
        [StringLength(100, MinimumLength = 5)]
        public string Nombre { get; set; }

        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }
}
