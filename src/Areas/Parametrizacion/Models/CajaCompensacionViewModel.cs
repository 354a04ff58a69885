/*
 * Holds the CajaCompensacion models: a listing row with country and status already as text, and
 * create and edit forms whose name is required and capped at 45 characters and whose country is
 * chosen by PaisId from ListaPaises. Only the edit form carries Id and a boolean Estado.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class CajaCompensacionViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Pais { get; set; }

        public string Estado { get; set; }
    }

    public class CrearCajaCompensacionViewModel
    {
        public CrearCajaCompensacionViewModel()
        {
            ListaPaises = new List<SelectListItem>();
        }

        /// <summary>
        /// The create form labels this field "Entidad" while the edit form labels it "Caja".
        /// </summary>
        [Required]
        [Display(Name = "Entidad (*)")]
        [StringLength(45)]
        public string Nombre { get; set; }

        [Required]
        [Display(Name = "Pais (*)")]
        public long PaisId { get; set; }
        public IEnumerable<SelectListItem> ListaPaises { get; set; }
    }

    public class EditarCajaCompensacionViewModel
    {
        public EditarCajaCompensacionViewModel()
        {
            ListaPaises = new List<SelectListItem>();
        }

        public long Id { get; set; }

        [Required]
        [Display(Name = "Caja (*)")]
        [StringLength(45)]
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
