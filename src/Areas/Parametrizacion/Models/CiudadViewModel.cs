/*
 * Holds the city models: a listing row naming its country and department as text, and create and
 * edit forms that pick a country by PaisId and a department by DepartamentoId, with a required
 * name of at most 45 characters. The edit form adds Id and a boolean Estado.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class CiudadViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Pais { get; set; }
        public string Departamento { get; set; }
        public string Estado { get; set; }
    }

    public class CrearCiudadViewModel
    {
        public CrearCiudadViewModel()
        {
            // The chained assignment puts one shared List in both properties, so an item added
            // through ListaPaises also appears in ListaDepartamentos until either property is
            // given a new list.
            ListaDepartamentos = ListaPaises = new List<SelectListItem>();
        }

        [Required]
        [Display(Name = "Pais (*)")]
        public long PaisId { get; set; }
        public List<SelectListItem> ListaPaises { get; set; }

        [Required]
        [Display(Name = "Departamento (*)")]
        public long DepartamentoId { get; set; }
        public List<SelectListItem> ListaDepartamentos { get; set; }

        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }
    }

    public class EditarCiudadViewModel
    {
        public EditarCiudadViewModel()
        {
            // Same shared-list setup as the create form.
            ListaDepartamentos = ListaPaises = new List<SelectListItem>();
        }

        public long Id { get; set; }

        [Required]
        [Display(Name = "Pais (*)")]
        public long PaisId { get; set; }
        public List<SelectListItem> ListaPaises { get; set; }

        [Required]
        [Display(Name = "Departamento (*)")]
        public long DepartamentoId { get; set; }
        public List<SelectListItem> ListaDepartamentos { get; set; }

        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }

        [Required]
        public bool Estado { get; set; }
    }
}
