/*
 * Models for a company's business units: a page model with the company's name, logo path and
 * units, a row per unit, and create and edit forms. Unit rows show Estado as text, while the forms
 * carry it as a bool. Unit names must be 3 to 100 characters on both forms.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class ListarUnidadesDeNegocioViewModel
    {
        public long EmpresaId { get; set; }
        public string NombreComercial { get; set; }
        public string LogoPath { get; set; }
        public List<UnidadDeNegocioViewModel> ListaUnidadesDeNegocio { get; set; }
    }

    public class UnidadDeNegocioViewModel
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public long EmpresaId { get; set; }
        public string Estado { get; set; }
    }

    public class CrearUnidadDeNegocioViewModel
    {
        [Required]
        [Display(Name = "Nombre (*)")]
        [StringLength(100, MinimumLength = 3)]
        public string Nombre { get; set; }
        /// <summary>
        /// Required on a bool never fails once a value binds, because false counts as a value.
        /// </summary>
        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
        [Required]
        public long EmpresaId { get; set; }

        /// <summary>
        /// Sets Estado to true, so a new unit starts active unless the form posts false.
        /// </summary>
        public CrearUnidadDeNegocioViewModel()
        {
            Estado = true;
        }
    }

    public class EditarUnidadDeNegocioViewModel
    {
        [Required]
        public long Id { get; set; }
        [Required]
        [StringLength(100, MinimumLength = 3)]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }
        [Required]
        public long EmpresaId { get; set; }
        [Required]
        [Display(Name = "Estado (*)")]
        public bool Estado { get; set; }
    }

    /// <summary>
    /// Pairs an active unit with its company's name as text.
    /// </summary>
    public class UnidadNegocioActivoPorEmpresas
    {
        public long Id { get; set; }
        public string Nombre { get; set; }
        public string Empresa { get; set; }
    }
}
