/*
 * Holds the TipoDocumentoLegal edit form: the row Id, a name of at most 45 characters, the chosen
 * ParPaisId, the ListaPaises dropdown options, and the Estado flag.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class EditarTipoDocumentoLegalViewModel
    {
        public EditarTipoDocumentoLegalViewModel()
        {
            // Starts empty, so the view never loops over a null list even before countries are
            // added.
            ListaPaises = new List<SelectListItem>();
        }
        public long Id { get; set; }
        [Required]
        [Display(Name = "Documento (*)")]
        [StringLength(45)]
        public string Nombre { get; set; }
        [Required]
        [Display(Name = "Pais (*)")]
        public long ParPaisId { get; set; }

        public List<SelectListItem> ListaPaises { get; set; }
        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }
}
