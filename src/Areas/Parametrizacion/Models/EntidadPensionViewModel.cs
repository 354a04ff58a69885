/*
 * Holds the EntidadPension models: a listing row with country and status as text, and create and
 * edit forms that require a name of up to 45 characters and a country id in ParPaisId. The edit
 * form adds Id and a boolean Estado.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class EntidadPensionViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Pais { get; set; }
        public string Estado { get; set; }
    }

    public class CrearEntidadPensionViewModel
    {
        [Required]
        [StringLength(45)]
        [Display(Name = "Entidad (*)")]
        public string Nombre { get; set; }

        [Required]
        [Display(Name = "Pais (*)")]
        public long ParPaisId { get; set; }
        /// <summary>
        /// No constructor fills this list, so it is null until the caller assigns it.
        /// </summary>
        public List<SelectListItem> ListaPaises { get; set; }
    }

    public class EditarEntidadPensionViewModel
    {
        public long Id { get; set; }

        [Required]
        [StringLength(45)]
        [Display(Name = "Entidad (*)")]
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
