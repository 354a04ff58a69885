/*
 * Holds the form for reinstating an employee. Documento and NombreCompleto are shown for context.
 * Observaciones and a dd/MM/yyyy reinstatement date are required, and Id is marked Required,
 * although a long never binds as null.
 */
using SelraVia.Helpers;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class ReintegrarEmpleadoViewModel
    {
        [Required]
        public long Id { set; get; }
        public string Documento { set; get; }
        public string NombreCompleto { set; get; }

        [Required]
        [Display(Name = "Observaciones (*)")]
        public string Observaciones { set; get; }

        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Fecha de Reintegro (*)")]
        public string FechaReintegro { set; get; }
    }
}
