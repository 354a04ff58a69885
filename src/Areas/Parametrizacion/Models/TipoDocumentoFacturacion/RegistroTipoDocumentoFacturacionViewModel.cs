/*
 * Form for a TipoDocumentoFacturacion: an Id, a name of 5 to 100 characters, a Sigla of 3 to 5
 * characters such as "FAC", and an Estado flag.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace SelraVia.Areas.Parametrizacion.Models.TipoDocumentoFacturacion
{
    public class RegistroTipoDocumentoFacturacionViewModel
    {
        public long Id { get; set; }
        [Required]
        [Display(Name = "Nombre")]
        [StringLength(100, MinimumLength = 5)]
        public string Nombre { get; set; }

        [Required]
        [Display(Name = "Sigla")]
        [StringLength(5, MinimumLength = 3)]
        public string Sigla { get; set; }

        /// <summary>
        /// Carries no validation attribute and keeps its default false when no value is bound.
        /// </summary>
        public bool Estado { get; set; }
    }
}
