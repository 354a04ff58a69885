/*
 * Models for assigning budget types to a company: a row with the type name, the list page header
 * with the company name and logo path, and a create form that pairs the company id with a chosen
 * type id and its options.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class EmpresaPresupuestoTipoViewModel
    {
        public long Id { get; set; }

        public string Tipo { get; set; }
    }

    public class EmpresaPresupuestoTipoListarViewModel
    {
        public long EmpresaId { get; set; }

        public string NombreComercial { get; set; }
        public string LogoPath { get; set; }
    }

    public class EmpresaPresupuestoTipoCrearViewModel
    {
        public long EmpresaId { get; set; }

        [Display(Name = "Tipo")]
        public long PresupuestoTipoId { get; set; }
        public List<SelectListItem> ListaPresupuestosTipos { get; set; }
    }
}
