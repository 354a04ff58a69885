/*
 * Edit form for a country row keyed by Id: required name and currency of up to 45 characters each,
 * a symbol of up to 3, and the Estado flag.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class EditarPaisViewModel
    {
        public long Id { get; set; }
        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }
        [Required]
        [StringLength(45)]
        [Display(Name = "Moneda (*)")]
        public string Moneda { get; set; }
        /// <summary>
        /// At most 3 characters, so "COP" fits and "COP$" fails.
        /// </summary>
        [Required]
        [StringLength(3)]
        [Display(Name = "Símbolo Monetario (*)")]
        public string SimboloMonetario { get; set; }
        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }
}
