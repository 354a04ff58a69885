/*
 * View models for a company's traffic departments: a list row, create and edit forms limited to a
 * name of at most 100 characters, and an item for active departments.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class DepartamentoTraficoViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        /// <summary>
        /// A text state for display. The edit form and the active-department item use a bool
        /// instead.
        /// </summary>
        public string Estado { get; set; }
    }

    public class CrearDepartamentoTraficoViewModel
    {
        [Required]
        [StringLength(100)]
        public string Nombre { get; set; }
    }

    public class EditarDepartamentoTraficoViewModel
    {
        [Required]
        public long Id { get; set; }

        [Required]
        [StringLength(100)]
        public string Nombre { get; set; }

        [Required]
        public bool Estado { get; set; }
    }

    /// <summary>
    /// Carries Estado as a bool so callers can filter or test it directly.
    /// </summary>
    public class DepartamentoTraficoActivoViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public bool Estado { get; set; }
    }
}
