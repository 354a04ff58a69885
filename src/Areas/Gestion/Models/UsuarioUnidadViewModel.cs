/*
 * Models for linking users to business units within a company. A list row shows the user, company,
 * unit, default flag and status. A create form takes one user, one company and several unit ids.
 * Edit forms set a link's status or its default flag, and compact entries hold a company with its
 * Nit or a unit.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class UsuarioUnidadViewModel
    {
        public long Id { get; set; }

        public string UserName { get; set; }
        public string PrimerNombre { get; set; }
        public string SegundoNombre { get; set; }
        public string PrimerApellido { get; set; }
        public string SegundoApellido { get; set; }

        /// <summary>
        /// Computed on each read by joining PrimerNombre, SegundoNombre, PrimerApellido and
        /// SegundoApellido with spaces. It has no setter, so model binding never writes it.
        /// </summary>
        public string Nombre
        {
            get => string.Format("{0} {1} {2} {3}", PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido);
        }

        public string Documento { get; set; }

        public string Empresa { get; set; }

        public string Unidad { get; set; }

        /// <summary>
        /// Defecto and Estado are text here, while the edit forms carry them as booleans.
        /// </summary>
        public string Defecto { get; set; }

        public string Estado { get; set; }
    }

    public class CrearUsuarioUnidadViewModel
    {
        [Required]
        [Display(Name = "Usuario (*)")]
        public long UsuarioId { get; set; }

        [Required]
        [Display(Name = "Empresa (*)")]
        public long EmpresaId { get; set; }

        [Required]
        [Display(Name = "Unidades de negocio (*)")]
        public List<long> Unidades { get; set; }
    }

    public class EditarUsuarioUnidadViewModel
    {
        public long Id { get; set; }

        public bool Estado { get; set; }
    }

    public class ListarEmpresaUnidadViewModel
    {
        public long Id { get; set; }
        public string Empresa { get; set; }
        public string Nit { get; set; }
    }

    public class ListarUnidadNegocioUnidadViewModel
    {
        public long Id { get; set; }
        public string Unidad { get; set; }
    }

    public class EditarUsuarioUnidadDefectoViewModel
    {
        public long Id { get; set; }

        public bool Defecto { get; set; }
    }
}
