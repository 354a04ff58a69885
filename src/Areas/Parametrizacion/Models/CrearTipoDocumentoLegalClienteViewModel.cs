/*
 * Create form for a TipoDocumentoLegalCliente, labelled Documento; the name must be 5 to 100
 * characters long.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class CrearTipoDocumentoLegalClienteViewModel
    {
        [Required]
        [Display(Name = "Documento (*)")]
        [StringLength(100, MinimumLength = 5)]
        public string Nombre { get; set; }
    }
}
