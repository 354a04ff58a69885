/*
 * Create form for a TipoNovedadEmpleado; the required name is kept between 5 and 100 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class CrearTipoNovedadEmpleadoViewModel
    {
        [Required]
        [Display(Name = "Nombre (*)")]
        [MaxLength(100)]
        [MinLength(5)]
        public string Nombre { get; set; }
    }
}
