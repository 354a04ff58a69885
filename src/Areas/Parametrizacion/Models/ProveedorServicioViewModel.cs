/*
 * Holds the service-provider models: a listing row with status as text, a create form needing only
 * a name of up to 45 characters, and an edit form that adds the record Id and a required boolean
 * status.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Parametrizacion.Models
{
    public class ProveedorServicioViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Estado { get; set; }
    }

    public class CrearProveedorServicioViewModel
    {
        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }
    }

    public class EditarProveedorServicioViewModel
    {
        public long Id { get; set; }

        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }

        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }
}
