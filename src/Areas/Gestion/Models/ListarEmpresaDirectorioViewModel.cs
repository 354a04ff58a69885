/*
 * Backs the company directory page. It has a filter form with company, business unit, area, Cargo
 * and status choices, and a row type with each employee's contact data. The filter's constructor
 * prepares empty option lists and fills the status options, so the view can render those dropdowns
 * before any data is loaded.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class ListarEmpresaDirectorioViewModel
    {
        [Display(Name = "Empresas")]
        public long EmpresaId { get; set; }
        public List<SelectListItem> Empresas { get; set; }

        [Display(Name = "Unidad de negocio")]
        public long UnidadNegocioId { get; set; }
        public List<SelectListItem> UnidadesNegocio { get; set; }

        [Display(Name = "Area")]
        public long AreaId { get; set; }
        public long AreaAuxId { get; set; }
        public List<SelectListItem> Areas { get; set; }

        [Display(Name = "Cargo")]
        public long CargoId { get; set; }
        public List<SelectListItem> Cargos { get; set; }

        [Display(Name = "Estado")]
        public long? EstadoId { get; set; }
        public List<SelectListItem> Estados { get; set; }

        /// <summary>
        /// Empresas is not created here, so it stays null until the caller sets it.
        /// </summary>
        public ListarEmpresaDirectorioViewModel()
        {
            this.Areas = new List<SelectListItem>();
            this.UnidadesNegocio = new List<SelectListItem>();
            this.Cargos = new List<SelectListItem>();
            this.Estados = new List<SelectListItem>();
            // The status options are fixed: "1" for Activo and "0" for Desactivo. EstadoId binds
            // from these strings.
            this.Estados.Add(new SelectListItem { Text = "Activo", Value = "1" });
            this.Estados.Add(new SelectListItem { Text = "Desactivo", Value = "0" });
        }
    }

    public class EmpresaDirectorioViewModel
    {
        public long EmpleadoId { get; set; }

        public long EmpresaId { get; set; }
        public string Nombre { get; set; }

        public string Empresa { get; set; }
        public string Cargo { get; set; }
        public string CorreoEmpresarial { get; set; }
        public string Celular { get; set; }
        public string Extension { get; set; }
        public string UnidadNegocio { get; set; }
        public string Area { get; set; }
        public string Estado { get; set; }
    }
}
