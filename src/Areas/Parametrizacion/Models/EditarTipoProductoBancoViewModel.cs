/*
 * Edit form for a TipoProductoBanco: the row Id, a name of 5 to 100 characters, and the Estado
 * flag.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class EditarTipoProductoBancoViewModel
    {
        public long Id { get; set; }
        [Required]
        [Display(Name = "Nombre (*)")]
        [MaxLength(100)]
        [MinLength(5)]
        public string Nombre { get; set; }
        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }
}
