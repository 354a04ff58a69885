/*
 * Holds the TipoActividad create form: a required name of at most 45 characters, the chosen
 * CategoriaId, and the ListaCategorias options a view renders as a dropdown.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class CrearTipoActividadViewModel
    {
        public CrearTipoActividadViewModel()
        {
            // Starts as an empty list, so a view can loop over it before the controller adds any
            // categories.
            ListaCategorias = new List<SelectListItem>();
        }
        [Required]
        [Display(Name = "Nombre (*)")]
        [StringLength(45)]
        public string Nombre { get; set; }
        [Required]
        [Display(Name = "Categoria (*)")]
        public long CategoriaId { get; set; }
        public List<SelectListItem> ListaCategorias { get; set; }
    }
}
