/*
 * Holds the models for ARL records. ARLViewModel carries ready-to-show text for listings, with
 * country and status as strings. The create and edit forms take validated input: a name of at most
 * 45 characters and a country picked by PaisId from ListaPaises. The edit form adds the record Id
 * and a boolean status.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class ARLViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Pais { get; set; }
        public string Estado { get; set; }
    }

    public class CrearARLViewModel
    {
        public CrearARLViewModel()
        {
            // Starts empty so the country dropdown can render even before any options are added.
            ListaPaises = new List<SelectListItem>();
        }

        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }

        [Required]
        [Display(Name = "Pais (*)")]
        public long PaisId { get; set; }
        public IEnumerable<SelectListItem> ListaPaises { get; set; }
    }

    public class EditarARLViewModel
    {
        public EditarARLViewModel()
        {
            ListaPaises = new List<SelectListItem>();
        }

        public long Id { get; set; }

        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }

        [Required]
        [Display(Name = "Pais (*)")]
        public long PaisId { get; set; }
        public IEnumerable<SelectListItem> ListaPaises { get; set; }

        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }
}
