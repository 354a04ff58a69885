/*
 * Edit form for a TipoDocumentoLegalCliente: the row Id, a name labelled Documento of 5 to 100
 * characters, and Estado.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class EditarTipoDocumentoLegalClienteViewModel
    {
        public long Id { get; set; }
        [Required]
        [Display(Name = "Documento (*)")]
        [StringLength(100, MinimumLength = 5)]
        public string Nombre { get; set; }
        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }
}
