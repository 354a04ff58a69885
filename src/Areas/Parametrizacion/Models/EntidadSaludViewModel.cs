/*
 * Holds the EntidadSalud models: a listing row with country and status as text, and create and
 * edit forms that require a name of up to 45 characters and a country chosen from ListaPaises. The
 * edit form adds Id and a boolean Estado.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class EntidadSaludViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Pais { get; set; }
        public string Estado { get; set; }
    }

    public class CrearEntidadSaludViewModel
    {
        public CrearEntidadSaludViewModel()
        {
            ListaPaises = new List<SelectListItem>();
        }

        [Required]
        [Display(Name = "Nombre (*)")]
        [StringLength(45)]
        public string Nombre { get; set; }

        /// <summary>
        /// The country id is named ParPaisId here, not PaisId as in most sibling forms, so binding
        /// code must use this name.
        /// </summary>
        [Required]
        [Display(Name = "País (*)")]
        public long ParPaisId { get; set; }
        public List<SelectListItem> ListaPaises { get; set; }
    }

    public class EditarEntidadSaludViewModel
    {
        public EditarEntidadSaludViewModel()
        {
            ListaPaises = new List<SelectListItem>();
        }

        public long Id { get; set; }

        [Required]
        [Display(Name = "Nombre (*)")]
        [StringLength(45)]
        public string Nombre { get; set; }

        [Required]
        [Display(Name = "País (*)")]
        public long ParPaisId { get; set; }
        public List<SelectListItem> ListaPaises { get; set; }

        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }
}
