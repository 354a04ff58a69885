/*
 * Holds the TipoDocumentoLegal create form, tied to a country: a required name of at most 45
 * characters, the chosen ParPaisId, and the ListaPaises dropdown options.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class CrearTipoDocumentoLegalViewModel
    {
        public CrearTipoDocumentoLegalViewModel()
        {
            // Starts empty, so the view can enumerate it before the controller fills it.
            ListaPaises = new List<SelectListItem>();
        }
        [Required]
        [Display(Name = "Documento (*)")]
        [StringLength(45)]
        public string Nombre { get; set; }
        [Required]
        [Display(Name = "Pais (*)")]
        public long ParPaisId { get; set; }

        public List<SelectListItem> ListaPaises { get; set; }
    }
}
