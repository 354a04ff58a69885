/*
 * Create form for a TipoDocumento; its single field, labelled Documento, must hold 5 to 100
 * characters.
 */
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class CrearTipoDocumentoViewModel
    {
        [Required]
        [Display(Name = "Documento (*)")]
        [StringLength(100, MinimumLength = 5)]
        public string Nombre { get; set; }
    }
}
