/*
 * Business plan form for one client, cost center and year within a company, with one required text
 * amount per month. It has the same fields and rules as CrearEmpresaClientePlanNegocioViewModel.
 * The constructor starts the three option lists empty so views can render them, and those lists
 * are not validated. Month values are strings, so this model does not check that they are numeric.
 */
using SelraVia.Helpers;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class EmpresaClientePlanNegocioViewModel
    {
        public EmpresaClientePlanNegocioViewModel()
        {
            this.ListaClientes = new List<SelectListItem>();
            this.ListaCentroCosto = new List<SelectListItem>();
            this.ListaAnios = new List<SelectListItem>();
        }
        public long EmpresaId { get; set; }

        [Required]
        [Display(Name ="Seleccione un Cliente (*)")]
        public long ClienteId { get; set; }
        public IEnumerable<SelectListItem> ListaClientes { get; set; }

        [Required]
        [Display(Name = "Seleccione un Centro de costo (*)")]
        public long CentroCostoId { get; set; }
        public IEnumerable<SelectListItem> ListaCentroCosto { get; set; }

        /// <summary>
        /// Held as a long, while EmpresaClientePlanNegocioRequest uses an int, so copying Anio
        /// across needs a cast.
        /// </summary>
        [Required]
        [Display(Name = "Seleccione un Año (*)")]
        public long Anio { get; set; }

        public IEnumerable<SelectListItem> ListaAnios { get; set; }
        /// <summary>
        /// A blank month fails [Required] because empty strings are rejected by default, while "0"
        /// passes.
        /// </summary>
        [Required]
        [Display(Name ="Enero (*)")]
        public string Enero { get; set; }
        [Required]
        [Display(Name ="Febrero (*)")]
        public string Febrero { get; set; }
        [Required]
        [Display(Name ="Marzo (*)")]
        public string Marzo { get; set; }
        [Required]
        [Display(Name = "Abril (*)")]
        public string Abril { get; set; }
        [Required]
        [Display(Name = "Mayo (*)")]
        public string Mayo { get; set; }
        [Required]
        [Display(Name = "Junio (*)")]
        public string Junio { get; set; }
        [Required]
        [Display(Name = "Julio (*)")]
        public string Julio { get; set; }
        [Required]
        [Display(Name = "Agosto (*)")]
        public string Agosto { get; set; }
        [Required]
        [Display(Name = "Septiembre (*)")]
        public string Septiembre { get; set; }
        [Required]
        [Display(Name = "Octubre (*)")]
        public string Octubre { get; set; }
        [Required]
        [Display(Name = "Noviembre (*)")]
        public string Noviembre { get; set; }
        [Required]
        [Display(Name = "Diciembre (*)")]
        public string Diciembre { get; set; }
    }
}
