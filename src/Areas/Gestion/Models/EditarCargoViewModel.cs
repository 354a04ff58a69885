/*
 * Form input for editing an existing cargo, picked by Id. It applies the same name, description
 * and role rules as creation and adds a required Estado flag.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;
using SelraVia.Helpers;

namespace SelraVia.Areas.Gestion.Models
{
    public class EditarCargoViewModel
    {
        public long Id { get; set; }
        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }
        [Required]
        [StringLength(255)]
        [Display(Name ="Descripcion (*)")]
        public string Descripcion { get; set; }
        [Required]
        [Display(Name = "Rol (*)")]
        public long RolId { get; set; }
        /// <summary>
        /// Holds the role dropdown options only and has no validation.
        /// </summary>
        public List<SelectListItem> ListaRoles { get; set; }
        [Required]
        [Display(Name ="Estado (*)")]
        public bool Estado { get; set; }

    }
}
