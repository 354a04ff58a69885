/*
 * Holds the country models: a listing row with a boolean status, and a create form that requires a
 * name and a currency name of up to 45 characters each and a currency symbol of at most 3.
 */
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class PaisViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Moneda { get; set; }
        public string SimboloMonetario { get; set; }
        public bool Estado { get; set; }
    }

    public class CrearPaisViewModel
    {
        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }

        [Required]
        [StringLength(45)]
        [Display(Name = "Moneda (*)")]
        public string Moneda { get; set; }

        [Required]
        [StringLength(3)]
        [Display(Name = "Símbolo Monetario (*)")]
        public string SimboloMonetario { get; set; }
    }
}
