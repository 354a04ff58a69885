/*
 * Form data for creating a budget. Required dropdown keys for company, type, classification, cost
 * center, client, work order and commission type each sit beside a list of options. Text fields
 * follow: a required reference, validity dates in dd/MM/yyyy form, notes, an approval number, a
 * required execution place and an addressee. Length limits come from MaxLength attributes, so
 * validation rejects longer input before it is saved.
 */
using System.Collections.Generic;
using System.Web.Mvc;
using SelraVia.Helpers;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Produccion.Models
{

    public class CrearPresupuestoViewModel
    {
        /// <summary>
        /// All seven option lists start empty, so a view can render every dropdown even when the
        /// caller fills only some of them.
        /// </summary>
        public CrearPresupuestoViewModel()
        {

            ListaTiposPresupuesto = new List<SelectListItem>();
            ListaClientes = new List<SelectListItem>();
            ListaEmpresas = new List<SelectListItem>();
            ListaOrdenesTrabajo = new List<SelectListItem>();
            ListaCentrosCosto = new List<SelectListItem>();
            ListaClasificacionPresupuesto = new List<SelectListItem>();
            ListaTiposComision = new List<SelectListItem>();
        }
        /// <summary>
        /// The key properties are non-nullable longs, so an unselected option binds as a missing
        /// value rather than null.
        /// </summary>
        [Required]
        [Display(Name = "Empresas (*)")]
        public long EmpresaId { get; set; }
        public List<SelectListItem> ListaEmpresas { get; set; }
        [Required]
        [Display(Name = "Tipo de presupuesto (*)")]
        public long TipoPresupuestoId { get; set; }
        public List<SelectListItem> ListaTiposPresupuesto { get; set; }

        [Required]
        [Display(Name = "Clasificación (*)")]
        public long ClasificacionPresupuestoId { get; set; }

        [Required]
        [Display(Name = "Centros de costo (*)")]
        public long CentroCostoId { get; set; }
        public List<SelectListItem> ListaCentrosCosto { get; set; }
        /// <summary>
        /// Options for ClasificacionPresupuestoId, declared apart from that key.
        /// </summary>
        public List<SelectListItem> ListaClasificacionPresupuesto { get; set; }
        [Required]
        [Display(Name = "Clientes (*)")]
        public long ClienteId { get; set; }
        public List<SelectListItem> ListaClientes { get; set; }

        [Required]
        [Display(Name = "Orden de Trabajo (*)")]
        public long OrdenTrabajoId { get; set; }
        public List<SelectListItem> ListaOrdenesTrabajo { get; set; }
        [Required]
        [Display(Name = "Tipo de comisión (*)")]
        public long TipoComisionId { get; set; }
        public List<SelectListItem> ListaTiposComision { get; set; }
        /// <summary>
        /// Referencia allows up to 300 characters; NotaLegal and NotaAdicional allow 2024;
        /// NumeroAprobacion, LugarEjecucion and Dirigido allow 100.
        /// </summary>
        [Required]
        [MaxLength(300)]
        [Display(Name = "Referencia (*)")]
        public string Referencia { get; set; }
        /// <summary>
        /// Both validity dates are required strings in the dd/MM/yyyy pattern, for example
        /// "05/03/2024".
        /// </summary>
        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Vigencia inicial (*)")]
        public string VigenciaInicial { get; set; }
        [Required]
        [Fecha("dd/MM/yyyy")]
        [Display(Name = "Vigencia final (*)")]
        public string VigenciaFinal { get; set; }
        [MaxLength(2024)]
        [Display(Name = "Nota legal")]
        public string NotaLegal { get; set; }
        [MaxLength(2024)]
        [Display(Name = "Nota Adicional")]
        public string NotaAdicional { get; set; }
        [MaxLength(100)]
        [Display(Name = "Numeró de aprobación")]
        public string NumeroAprobacion { get; set; }
        [Required]
        [MaxLength(100)]
        [Display(Name = "Lugar de ejecución (*)")]
        public string LugarEjecucion { get; set; }
        [MaxLength(100)]
        [Display(Name = "Dirigido a")]
        public string Dirigido { get; set; }


    }
}
