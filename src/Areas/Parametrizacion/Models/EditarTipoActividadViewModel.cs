/*
 * Holds the TipoActividad edit form: the row Id, a required name of at most 45 characters, the
 * chosen CategoriaId with its dropdown options, and the Estado flag.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class EditarTipoActividadViewModel
    {
        public EditarTipoActividadViewModel()
        {
            // Starts empty, so the view can loop over it even if no categories are added.
            ListaCategorias = new List<SelectListItem>();
        }
        /// <summary>
        /// Carries no validation attributes and travels with the form to identify the row.
        /// </summary>
        public long Id { get; set; }
        [Required]
        [Display(Name = "Nombre (*)")]
        [StringLength(45)]
        public string Nombre { get; set; }
        [Required]
        [Display(Name = "País (*)")]
        public long CategoriaId { get; set; }

        public List<SelectListItem> ListaCategorias { get; set; }
        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }
}
