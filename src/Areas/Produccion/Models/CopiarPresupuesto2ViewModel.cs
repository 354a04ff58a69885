/*
 * Form data for copying a budget version. It carries the source budget, version and company, then
 * a required filter choice and an optional client or work order chosen from dropdown lists.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Produccion.Models
{
    public class CopiarPresupuestoViewModel
    {
        public CopiarPresupuestoViewModel()
        {
            // The chained assignment gives ListaClientes, ListaFiltro and ListaOrdenesTrabajo one
            // shared list instance. Items added through any of them appear in all three until a
            // property is reassigned to its own list.
            ListaClientes = ListaFiltro = new List<SelectListItem>();
            ListaOrdenesTrabajo = ListaClientes;
        }

        [Required]
        public long PresupuestoId { get; set; }
        [Required]
        public long VersionCopiadaId { get; set; }

        [Required]
        public long EmpresaId { get; set; }

        public long PresupuestoVersionId { get; set; }
        public long CopiaVersionInterna { get; set; }
        public long CopiaVersionExterna { get; set; }
        /// <summary>
        /// Filtro is nullable, so Required fails when no filter option is posted. ClienteId and
        /// OrdenTrabajoId carry no Required attribute.
        /// </summary>
        [Required]
        [Display(Name = "Seleccione un filtro (*)")]
        public long? Filtro { get; set; }
        public List<SelectListItem> ListaFiltro { get; set; }
        [Display(Name = "Clientes (*)")]

        public long? ClienteId { get; set; }
        public List<SelectListItem> ListaClientes { get; set; }
        [Display(Name = "OT (*)")]

        public long? OrdenTrabajoId { get; set; }
        public List<SelectListItem> ListaOrdenesTrabajo { get; set; }
    }
}
