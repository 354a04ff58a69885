/*
 * Holds the form for recording an employee's departure. Id, document, name and hire date are
 * carried as context. Observaciones must be between 5 and 1024 characters. The departure date is
 * optional, but a posted value must match dd/MM/yyyy.
 */
using SelraVia.Helpers;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class RetirarEmpleadoViewModel
    {
        public long Id { set; get; }
        public string Documento { set; get; }
        public string NombreCompleto { set; get; }
        public string FechaIngreso { set; get; }

        [Required]
        [StringLength(1024, MinimumLength = 5)]
        [Display(Name = "Observaciones (*)")]
        public string Observaciones { set; get; }

        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de Retiro")]
        public string FechaRetiro { set; get; }
    }
}
