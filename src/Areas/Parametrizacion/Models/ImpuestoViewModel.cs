/*
 * Holds the tax models. The listing row already has its country, status, type, type abbreviation
 * and percentage as text. The create and edit forms pick a country and a tax type from option
 * lists and take a percentage. Two option shapes carry a percentage next to each choice:
 * SelectListItemImpuesto copies the fields of SelectListItem and adds Porcentaje, while
 * SelectListImpuestoOrdenable keeps the value as a long and the percentage as a float.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class ImpuestoViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Pais { get; set; }
        public string Estado { get; set; }
        public string TipoImpuesto { get; set; }
        public string SiglaTipoImpuesto { get; set; }
        public string Porcentaje { get; set; }
    }

    public class CrearImpuestoViewModel
    {
        public CrearImpuestoViewModel()
        {
            // Both lists start as one shared List instance, so filling either through Add fills
            // the other until one of them is replaced.
            ListaTiposImpuesto = ListaPaises = new List<SelectListItem>();
        }

        [Required]
        [Display(Name = "Nombre (*)")]
        [StringLength(45)]
        public string Nombre { get; set; }

        [Required]
        [Display(Name = "Pais (*)")]
        public long PaisId { get; set; }
        public List<SelectListItem> ListaPaises { get; set; }

        [Required]
        [Display(Name = "Tipo (*)")]
        public long TipoImpuestoId { get; set; }
        public List<SelectListItem> ListaTiposImpuesto { get; set; }

        /// <summary>
        /// The bounds are inclusive, so 0 and 100 both pass.
        /// </summary>
        [Required]
        [Range(0, 100)]
        [Display(Name = "Porcentaje")]
        public float Porcentaje { get; set; }
    }

    public class EditarImpuestoViewModel
    {
        public EditarImpuestoViewModel()
        {
            ListaTiposImpuesto = ListaPaises = new List<SelectListItem>();
        }

        public long Id { get; set; }

        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }

        [Required]
        [Display(Name = "Pais (*)")]
        public long PaisId { get; set; }
        public List<SelectListItem> ListaPaises { get; set; }

        [Required]
        [Display(Name = "Tipo (*)")]
        public int TipoImpuestoId { get; set; }
        public List<SelectListItem> ListaTiposImpuesto { get; set; }

        [Required]
        [Range(0, 100)]
        [Display(Name = "Porcentaje")]
        public float Porcentaje { get; set; }

        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }

    public class SelectListImpuestoOrdenable
    {
        public long Value { get; set; }
        public string Text { get; set; }
        public float Porcentaje { get; set; }
    }

    public class SelectListItemImpuesto
    {
        public bool Disabled { get; set; }
        public SelectListGroup Group { get; set; }
        public bool Selected { get; set; }
        public string Text { get; set; }
        public string Value { get; set; }
        public float Porcentaje { get; set; }
    }
}
