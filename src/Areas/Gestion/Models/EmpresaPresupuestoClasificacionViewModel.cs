/*
 * Models for assigning budget classifications to a company: a row with the classification name,
 * the list page header with the company name and logo path, and a create form that pairs the
 * company id with a chosen classification id and its options.
 */
using System.Collections.Generic;
using System.Web;
using System.Web.Mvc;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class EmpresaPresupuestoClasificacionViewModel
    {
        public long Id { get; set; }

        public string Clasificacion { get; set; }
    }

    public class EmpresaPresupuestoClasificacionListarViewModel
    {
        public long EmpresaId { get; set; }

        public string NombreComercial { get; set; }
        public string LogoPath { get; set; }
    }

    public class EmpresaPresupuestoClasificacionCrearViewModel
    {
        public long EmpresaId { get; set; }

        [Display(Name = "Clasificacion")]
        public long PresupuestoClasificacionId { get; set; }
        public List<SelectListItem> ListaPresupuestosClasificaciones { get; set; }
    }
}
