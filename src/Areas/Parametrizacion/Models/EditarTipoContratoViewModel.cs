/*
 * Holds the TipoContrato edit form: the row Id, a required name of at most 45 characters, the
 * chosen PaisId, the country options, and the Estado flag.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class EditarTipoContratoViewModel
    {
        public long Id { get; set; }
        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }
        [Required]
        [Display(Name = "Pais (*)")]
        public long PaisId { get; set; }

        /// <summary>
        /// Not set in this class, so it stays null until the caller assigns the options.
        /// </summary>
        public List<SelectListItem> ListaPaises { get; set; }
        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }
}
